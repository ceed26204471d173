/*
 * Converts a bindable property's ExtendedScrollBarVisibility value to and from a display string
 * that matches each member's name. Both directions fall back to Disabled, so any unrecognized
 * value ends up as Disabled after a round trip.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extended;

internal sealed class ScrollBarVisibilityConverter : PropertyBinding2
{
    public ScrollBarVisibilityConverter(BindableProperty property) : base (property, true)
    {
    }
    protected override Object ToDisplayValue(Object value)
    {
        // A null or non-enum value throws when unboxed here instead of reaching the default case.
        switch ((ExtendedScrollBarVisibility)value)
        {
            case ExtendedScrollBarVisibility.Hidden:
                return "Hidden";
            case ExtendedScrollBarVisibility.Visible:
                return "Visible";
            case ExtendedScrollBarVisibility.Disabled:
                return "Disabled";
            // Values outside the three named members are shown as Disabled.
            default:
                return "Disabled";
        }
    }
    protected override Object FromDisplayValue(Object value)
    {
        switch ((String)value)
        {
            case "Hidden":
                return ExtendedScrollBarVisibility.Hidden;
            case "Visible":
                return ExtendedScrollBarVisibility.Visible;
            case "Disabled":
                return ExtendedScrollBarVisibility.Disabled;
            // Unknown strings and null both map to Disabled, matching the fallback in
            // ToDisplayValue.
            default:
                return ExtendedScrollBarVisibility.Disabled;
        }
    }
}
