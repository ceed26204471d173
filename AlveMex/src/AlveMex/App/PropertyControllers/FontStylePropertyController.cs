/*
 * Converts between designer text and FontStyle for one bindable property: Convert reads the text,
 * ConvertBack writes the enum's name.
 */
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class FontStylePropertyController : PropertyControllerBase
	{
		public FontStylePropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertBack(object value)
		{
			// ToString gives the member name, so Normal and Italic round-trip through Convert
			// unchanged; any other name read back by Convert becomes Normal.
			return ((FontStyle)value).ToString();
		}

		/// <summary>
		/// Case-sensitive; anything other than "Italic" gives Normal, including null.
		/// </summary>
		protected override object Convert(object value)
		{
			switch (value as string)
			{
				case "Normal":
					return FontStyle.Normal;
				case "Italic":
					return FontStyle.Italic;
				default:
					return FontStyle.Normal;
			}
		}
	}
}
