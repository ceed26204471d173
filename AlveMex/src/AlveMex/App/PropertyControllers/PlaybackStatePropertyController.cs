/*
 * Reports a MediaTransportState as its enum member name. The opposite direction, from text to a
 * state, throws InvalidOperationException.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App.PropertyControllers
{
	class PlaybackStatePropertyController : PropertyControllerBase
	{
		public PlaybackStatePropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertBack(object value)
		{
			return ((MediaTransportState)value).ToString();
		}

		protected override object Convert(object value)
		{
			throw new InvalidOperationException();
		}
	}
}
