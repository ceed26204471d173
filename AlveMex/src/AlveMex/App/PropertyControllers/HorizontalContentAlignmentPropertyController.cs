/*
 * Translates the texts Left, Center, Right and Stretch to LayoutAlignment and back, with Center as
 * the fallback in both directions.
 */
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class HorizontalContentAlignmentPropertyController : PropertyControllerBase
	{
		public HorizontalContentAlignmentPropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertBack(object value)
		{
			// Works on the LayoutAlignment value directly, not on LayoutOptions as the horizontal
			// alignment controller does.
			switch ((LayoutAlignment) value)
			{
				case LayoutAlignment.Start:
					return "Left";
				case LayoutAlignment.Center:
					return "Center";
				case LayoutAlignment.End:
					return "Right";
				case LayoutAlignment.Fill:
					return "Stretch";
				default:
					return "Center";
			}
		}

		protected override object Convert(object value)
		{
			// Matching is case-sensitive, so "left" or null give Center.
			switch ((string) value)
			{
				case "Left":
					return LayoutAlignment.Start;
				case "Center":
					return LayoutAlignment.Center;
				case "Right":
					return LayoutAlignment.End;
				case "Stretch":
					return LayoutAlignment.Fill;
				default:
					return LayoutAlignment.Center;
			}
		}
	}
}
