using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	/// <summary>
	/// Falls back to 20 when the value is missing.
	/// </summary>
	class IconSizePropertyController : ScaledDoublePropertyController
	{
		public override object TargetNullValue
		{
			get
			{
				return 20d;
			}
		}

		public IconSizePropertyController(BindableProperty property) : base(property)
		{
		}
	}
}
