/*
 * Negates a boolean both when converting to the property and when converting back, so true is
 * stored as false and read back as true.
 */
using System;
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class InverseBooleanPropertyController : PropertyControllerBase
	{
		public InverseBooleanPropertyController(BindableProperty property) : base(property, true)
		{
		}

		protected override object ConvertBack(object value)
		{
			return !(bool)value;
		}

		protected override object Convert(object value)
		{
			return !(bool)value;
		}

		protected override object ConvertFromVariableString(string value)
		{
			return ConvertFromString(value);
		}

		public override object ConvertFromXamlString(string value)
		{
			return ConvertFromString(value);
		}

		private bool ConvertFromString(string value)
		{
			// "true" in any case gives true and any other text gives false. These string routes do
			// not negate the value themselves.
			return value.ToLower() == "true" ? true : false;
		}
	}
}
