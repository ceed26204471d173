/*
 * Acts as a ScaledDoublePropertyController for font sizes and overrides TargetNullValue to return
 * 14.
 */
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class FontSizePropertyController : ScaledDoublePropertyController
	{
		public override object TargetNullValue
		{
			get
			{
				return 14d;
			}
		}

		public FontSizePropertyController(BindableProperty property) : base(property)
		{
		}
	}
}
