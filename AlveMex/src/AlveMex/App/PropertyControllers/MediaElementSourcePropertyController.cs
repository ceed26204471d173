/*
 * Passes a device variable to a media element as its name paired with its value, and a null
 * variable gives null.
 */
using AlveMex.Communication;
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class MediaElementSourcePropertyController : PropertyControllerBase
	{
		public MediaElementSourcePropertyController(BindableProperty property) : base(property, false)
		{
		}

		public override object ConvertFromVariable(BaseDeviceVariable variable)
		{
			if (variable == null)
				return null;

			return new VariableValueWithName(variable.Name, variable.VariableValue);
		}
	}
}
