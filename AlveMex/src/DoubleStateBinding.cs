/*
 * Parses double property values: ConvertValue delegates to the app's XAML string-to-double
 * converter, and ParseFallback tries double.TryParse before the parameterless fallback.
 */
using Xamarin.Forms;

internal sealed class DoubleStateBinding : PropertyBinding2
{
	public DoubleStateBinding(BindableProperty property) : base(property, true)
	{
	}

	protected override object ParseFallback(string text)
	{
		double result;
		if (double.TryParse(text, out result))
		{
			return result;
		}
		return ParseFallback();
	}

	public override object ConvertValue(string text)
	{
		return AlveMex.App.XamlConverters.ConvertStringToDouble(text);
	}
}
