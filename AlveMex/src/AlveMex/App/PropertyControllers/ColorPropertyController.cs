/*
 * Converts hex strings to Color and back, falling back to the color given to the constructor when
 * the text can't be parsed.
 */
using System;
using AlveMex.App.Extensions;
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class ColorPropertyController : PropertyControllerBase
	{
		private Color _defaultColor;

		public ColorPropertyController(BindableProperty property, Color defaultColor) : base(property, true)
		{
			_defaultColor = defaultColor;
		}

		/// <summary>
		/// The fallback is exposed as a hex string, the same text form that ConvertBack produces.
		/// </summary>
		public override object TargetNullValue
		{
			get
			{
				return _defaultColor.ToHexString();
			}
		}

		protected override object ConvertBack(object value)
		{
			return ((Color)value).ToHexString();
		}

		protected override object Convert(object value)
		{
			try
			{
				return Color.FromHex((string)value);
			}
			catch
			{
				return _defaultColor;
			}
		}
	}
}
