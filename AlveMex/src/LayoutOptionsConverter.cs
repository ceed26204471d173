/*
 * Converts a view model's LayoutOptions into "Left", "Center", "Right" or "Stretch" by alignment
 * for a bound property, and maps those strings back to LayoutOptions.
 */
using Xamarin.Forms;

internal sealed class LayoutOptionsConverter : PropertyBinding2
{
    public LayoutOptionsConverter(
        BindableProperty bindableProperty
        ) : base(bindableProperty, true)
    {
    }

    /// <summary>
    /// Unboxing throws on null or on a value that is not LayoutOptions; only Alignment is read, so
    /// expand flags are dropped.
    /// </summary>
    protected override object Convert(object viewModelValue)
    {
        switch (((LayoutOptions)viewModelValue).Alignment)
        {
            case LayoutAlignment.Start:
                return "Left";
            case LayoutAlignment.Center:
                return "Center";
            case LayoutAlignment.End:
                return "Right";
            case LayoutAlignment.Fill:
                return "Stretch";
            // Any alignment outside the four named ones shows as "Stretch".
            default:
                return "Stretch";
        }
    }

    protected override object ConvertBack(object viewValue)
    {
        // A null or unknown string falls to default and becomes Fill; StartAndExpand goes out as
        // "Left" and returns as Start.
        switch ((string)viewValue)
        {
            case "Left":
                return LayoutOptions.Start;
            case "Center":
                return LayoutOptions.Center;
            case "Right":
                return LayoutOptions.End;
            case "Stretch":
                return LayoutOptions.Fill;
            default:
                return LayoutOptions.Fill;
        }
    }
}
