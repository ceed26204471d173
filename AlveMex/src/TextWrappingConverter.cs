/*
 * Converts TextWrapping values to and from the strings "NoWrap" and "Wrap" for a bindable
 * property, passing true to the PropertyBinding2 base.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extended;

internal sealed class TextWrappingConverter : PropertyBinding2
{
    public TextWrappingConverter(BindableProperty targetProperty)
        : base(targetProperty, true)
    {
    }

    protected override object ConvertToString(object a)
    {
        // Unboxing cast: a null or non-TextWrapping argument throws before any case is checked.
        switch ((TextWrapping)a)
        {
            case TextWrapping.NoWrap:
                return "NoWrap";
            case TextWrapping.Wrap:
                return "Wrap";
        }

        // Any other enum value falls back to "NoWrap".
        return "NoWrap";
    }

    protected override object ConvertFromString(object a)
    {
        switch ((string)a)
        {
            case "NoWrap":
                return TextWrapping.NoWrap;
            case "Wrap":
                return TextWrapping.Wrap;
        }

        // Unknown strings and null also give NoWrap; a non-string argument makes the cast throw.
        return TextWrapping.NoWrap;
    }
}
