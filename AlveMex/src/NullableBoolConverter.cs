/*
 * Turns a binding expression into a nullable bool in both directions: "true" and "false" match
 * regardless of case, and any other text, including null, yields null.
 */
using Xamarin.Forms;

sealed class NullableBoolConverter : PropertyBinding2
{
    public NullableBoolConverter(BindableProperty property) : base(property, true) { }

    protected override object ConvertToString(string expression)
    {
        return this.EvaluateBoolean(expression);
    }

    public override object ConvertFromString(string expression)
    {
        return this.EvaluateBoolean(expression);
    }

    bool? EvaluateBoolean(string expression)
    {
        switch (expression?.ToLower())
        {
            case "true":
                return true;
            case "false":
                return false;
            default:
                return null;
        }
    }
}
