/*
 * Converts between designer text and the Keyboard instances for one bindable property: Convert
 * picks one of the static keyboards by name, and ConvertBack finds which static keyboard a value
 * is.
 */
using Xamarin.Forms;

namespace AlveMex.App.PropertyControllers
{
	class KeyboardPropertyController : PropertyControllerBase
	{
		public KeyboardPropertyController(BindableProperty property) : base(property, true)
		{
		}

		/// <summary>
		/// Keyboard values are compared by reference to the static instances; a custom keyboard
		/// becomes "Default".
		/// </summary>
		protected override object ConvertBack(object value)
		{
			var theValue = (Keyboard)value;
			// Each test returns at its first match; a value that is none of the seven static
			// keyboards falls through to the final Default.
			if (theValue == Keyboard.Chat)
				return "Chat";

			if (theValue == Keyboard.Default)
				return "Default";

			if (theValue == Keyboard.Email)
				return "Email";

			if (theValue == Keyboard.Numeric)
				return "Numeric";

			if (theValue == Keyboard.Telephone)
				return "Telephone";

			if (theValue == Keyboard.Text)
				return "Text";

			if (theValue == Keyboard.Url)
				return "Url";

			return "Default";
		}

		/// <summary>
		/// Case-sensitive; unknown or null text gives Default.
		/// </summary>
		protected override object Convert(object value)
		{
			// The names match the ConvertBack strings exactly, so a static keyboard that is
			// written back and read again gives the same instance.
			switch ((string)value)
			{
				case "Chat":
					return Keyboard.Chat;
				case "Default":
					return Keyboard.Default;
				case "Email":
					return Keyboard.Email;
				case "Numeric":
					return Keyboard.Numeric;
				case "Telephone":
					return Keyboard.Telephone;
				case "Text":
					return Keyboard.Text;
				case "Url":
					return Keyboard.Url;
				default:
					return Keyboard.Default;
			}
		}
	}
}
