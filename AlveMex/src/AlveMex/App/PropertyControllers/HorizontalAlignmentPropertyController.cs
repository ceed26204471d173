/*
 * Translates the texts Left, Center, Right and Stretch to LayoutOptions and back.
 */
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class HorizontalAlignmentPropertyController : PropertyControllerBase
	{
		public HorizontalAlignmentPropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertBack(object value)
		{
			// Only Alignment is read, so StartAndExpand reports "Left" just like Start, and
			// Convert never returns an expanding option.
			switch (((LayoutOptions)value).Alignment)
			{
				case Xamarin.Forms.LayoutAlignment.Start:
					return "Left";
				case Xamarin.Forms.LayoutAlignment.Center:
					return "Center";
				case Xamarin.Forms.LayoutAlignment.End:
					return "Right";
				case Xamarin.Forms.LayoutAlignment.Fill:
					return "Stretch";
				default:
					return "Stretch";
			}
		}

		protected override object Convert(object value)
		{
			// Text outside the four names, including differently cased names, becomes Fill.
			switch ((string)value)
			{
				case "Left":
					return LayoutOptions.Start;
				case "Center":
					return LayoutOptions.Center;
				case "Right":
					return LayoutOptions.End;
				case "Stretch":
					return LayoutOptions.Fill;
				default:
					return LayoutOptions.Fill;
			}
		}
	}
}
