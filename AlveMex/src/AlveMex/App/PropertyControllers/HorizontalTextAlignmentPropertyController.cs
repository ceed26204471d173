/*
 * Translates the texts Left, Center and Right to TextAlignment and back. Unknown values fall back
 * to Start, which is shown as "Left".
 */
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class HorizontalTextAlignmentPropertyController : PropertyControllerBase
	{
		public HorizontalTextAlignmentPropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertBack(object value)
		{
			switch ((TextAlignment)value)
			{
				case TextAlignment.Start:
					return "Left";
				case TextAlignment.Center:
					return "Center";
				case TextAlignment.End:
					return "Right";
				default:
					return "Left";
			}
		}

		protected override object Convert(object value)
		{
			// There is no Stretch case for text, so "Stretch" becomes Start like any other unknown
			// value.
			switch ((string)value)
			{
				case "Left":
					return TextAlignment.Start;
				case "Center":
					return TextAlignment.Center;
				case "Right":
					return TextAlignment.End;
				default:
					return TextAlignment.Start;
			}
		}
	}
}
