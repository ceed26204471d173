/*
 * Maps the strings Normal, Repeat and Toggle to the ButtonType enum and back, so the property can
 * be set from text and read back as text.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App.PropertyControllers
{
	class ButtonTypePropertyController : PropertyControllerBase
	{
		public ButtonTypePropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertBack(object value)
		{
			switch ((Xamarin.Forms.Extended.ButtonType)value)
			{
				case Xamarin.Forms.Extended.ButtonType.Normal:
					return "Normal";
				case Xamarin.Forms.Extended.ButtonType.Repeat:
					return "Repeat";
				case Xamarin.Forms.Extended.ButtonType.Toggle:
					return "Toggle";
				// Any enum value outside the three named ones is reported as "Normal".
				default:
					return "Normal";
			}
		}

		protected override object Convert(object value)
		{
			// Matching is case-sensitive, so "toggle", any other text, or null falls back to
			// Normal.
			switch ((string)value)
			{
				case "Normal":
					return Xamarin.Forms.Extended.ButtonType.Normal;
				case "Repeat":
					return Xamarin.Forms.Extended.ButtonType.Repeat;
				case "Toggle":
					return Xamarin.Forms.Extended.ButtonType.Toggle;
				default:
					return Xamarin.Forms.Extended.ButtonType.Normal;
			}
		}
	}
}
