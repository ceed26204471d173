/*
 * Converts strings to bool, true only for a case-insensitive "true", and negates bool values in
 * both directions.
 */
using Xamarin.Forms;

internal sealed class StringToBoolConverter : PropertyBinding2
{
    public StringToBoolConverter(BindableProperty property) : base(property, true)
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

    protected override object ConvertBack(string value)
    {
        return Parse(value);
    }

    public override object Convert(string value)
    {
        return Parse(value);
    }

    private bool Parse(string value)
    {
        // ToLower uses the current culture, and a null string throws here.
        return value.ToLower() == "true";
    }
}
