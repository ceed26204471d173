/*
 * Converts between designer text and the IconPosition enum for one bindable property, with Left as
 * the fallback in both directions so the text and the enum stay in step.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extended;

namespace AlveMex.App.PropertyControllers
{
	class IconPositionPropertyController : PropertyControllerBase
	{
		public IconPositionPropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertBack(object value)
		{
			// Unknown enum values are written back as "Left".
			switch ((IconPosition)value)
			{
				case IconPosition.Left:
					return "Left";
				case IconPosition.Top:
					return "Top";
				case IconPosition.Right:
					return "Right";
				default:
					return "Left";
			}
		}

		/// <summary>
		/// Case-sensitive; unknown or null text gives Left.
		/// </summary>
		protected override object Convert(object value)
		{
			// A direct string cast means a non-string value throws InvalidCastException here
			// instead of reaching the Left fallback.
			switch ((string)value)
			{
				case "Left":
					return IconPosition.Left;
				case "Top":
					return IconPosition.Top;
				case "Right":
					return IconPosition.Right;
				default:
					return IconPosition.Left;
			}
		}
	}
}
