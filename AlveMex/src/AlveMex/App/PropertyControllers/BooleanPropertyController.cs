/*
 * Converts text to a bool for a bindable property, using the same rule for variable strings and
 * XAML strings.
 */
using System;
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class BooleanPropertyController : PropertyControllerBase
	{
		public BooleanPropertyController(BindableProperty property) : base(property, true)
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

		private bool ConvertFromString(string value)
		{
			// Case-insensitive, so "TRUE" gives true, while "1" or "yes" give false.
			return value.ToLower() == "true" ? true : false;
		}
	}
}
