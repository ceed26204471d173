/*
 * Converts font weights to and from display strings for a bound property, with the property and
 * true passed to the base binding.
 */
using Xamarin.Forms;

sealed class FontWeightConverter : PropertyBinding2
{
	public FontWeightConverter(BindableProperty property) : base(property, true)
	{

	}

	protected override object ToDisplayString(object value)
	{
		return ((FontWeight)value).ToString();
	}

	protected override object FromDisplayString(object value)
	{
		switch (value as string)
		{
			case "Thin":
				return FontWeight.Thin;
			case "Light":
				return FontWeight.Light;
			// The display text "Normal" is read as Regular.
			case "Normal":
				return FontWeight.Regular;
			case "Medium":
				return FontWeight.Medium;
			case "Bold":
				return FontWeight.Bold;
			case "Black":
				return FontWeight.Black;
			// Unrecognised text, including null or non-string values, falls back to Regular.
			default:
				return FontWeight.Regular;
		}
	}
}
