/*
 * Parses integers from variable text and from XAML text through separate routes.
 */
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class IntegerPropertyController : PropertyControllerBase
	{
		public IntegerPropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertFromVariableString(string value)
		{
			// Parses with the current culture, so text such as "1.5" or an out-of-range number
			// yields TargetNullValue.
			if (int.TryParse(value, out var result))
				return result;

			return TargetNullValue;
		}

		public override object ConvertFromXamlString(string value)
		{
			return XamlConverters.ConvertStringToInteger(value);
		}
	}
}
