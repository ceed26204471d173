/*
 * Parses doubles from variable text and from XAML text through separate routes.
 */
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class DoublePropertyController : PropertyControllerBase
	{
		public DoublePropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertFromVariableString(string value)
		{
			// Parses with the current culture, and unparsable text yields TargetNullValue instead
			// of throwing.
			if (double.TryParse(value, out var result))
				return result;

			return TargetNullValue;
		}

		public override object ConvertFromXamlString(string value)
		{
			return XamlConverters.ConvertStringToDouble(value);
		}
	}
}
