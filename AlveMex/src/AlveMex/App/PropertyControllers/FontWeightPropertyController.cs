/*
 * Converts weight names such as Thin or Bold to FontWeight and back.
 */
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class FontWeightPropertyController : PropertyControllerBase
	{
		public FontWeightPropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertBack(object value)
		{
			return ((FontWeight)value).ToString();
		}

		protected override object Convert(object value)
		{
			switch (value as string)
			{
				case "Thin":
					return FontWeight.Thin;
				case "Light":
					return FontWeight.Light;
				case "Normal":
					// "Normal" maps to Regular, but ConvertBack writes Regular as "Regular". That
					// text then hits the default below, so the round trip still ends at Regular.
					return FontWeight.Regular;
				case "Medium":
					return FontWeight.Medium;
				case "Bold":
					return FontWeight.Bold;
				case "Black":
					return FontWeight.Black;
				default:
					return FontWeight.Regular;
			}
		}
	}
}
