/*
 * Turns a string into a bool for a bound property: only text equal to "True", ignoring case, gives
 * true.
 */
using Xamarin.Forms;

internal sealed class BoolStringConverter : PropertyBinding2
{
    public BoolStringConverter(BindableProperty toProperty) : base(toProperty, true)
    {
    }

    protected override object ConvertToBool(string value)
    {
        return TryConvert(value);
    }

    public override object ConvertToBoolValue(string value)
    {
        return TryConvert(value);
    }

    private bool TryConvert(string value)
    {
        // Both sides are lower-cased, so "TRUE" and "true" both match, while "yes", "1" or an
        // empty string give false.
        if (value.ToLower() == bool.TrueString.ToLower())
        {
            return true;
        }

        return false;
    }
}
