/*
 * Parses three-state booleans from variable text and XAML text alike.
 */
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class NullableBooleanPropertyController : PropertyControllerBase
	{
		public NullableBooleanPropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertFromVariableString(string value)
		{
			return ConvertFromString(value);
		}

		public override object ConvertFromXamlString(string value)
		{
			return ConvertFromString(value);
		}

		private bool? ConvertFromString(string value)
		{
			// Case-insensitive, so "TRUE" gives true and "False" gives false, while null or any
			// other text such as "yes" gives null.
			switch (value?.ToLower())
			{
				case "true":
					return true;
				case "false":
					return false;
				default:
					return null;
			}
		}
	}
}
