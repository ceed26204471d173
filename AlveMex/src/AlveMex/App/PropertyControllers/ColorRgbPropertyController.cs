/*
 * Converts hex strings to Color and back with ToRGBHexString, and text that Color.FromHex rejects
 * becomes white.
 */
using System;
using AlveMex.App.Extensions;
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class ColorRgbPropertyController : PropertyControllerBase
	{
		public ColorRgbPropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertBack(object value)
		{
			return ((Color)value).ToRGBHexString();
		}

		protected override object Convert(object value)
		{
			try
			{
				return Color.FromHex((string)value);
			}
			catch
			{
				// This controller has a fixed fallback and no per-instance default like
				// ColorPropertyController.
				return Color.White;
			}
		}
	}
}
