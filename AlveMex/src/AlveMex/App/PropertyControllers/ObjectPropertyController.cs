/*
 * Uses the base controller's behaviour unchanged, with no conversions of its own.
 */
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class ObjectPropertyController : PropertyControllerBase
	{
		public ObjectPropertyController(BindableProperty property) : base(property, true)
		{
		}
	}
}
