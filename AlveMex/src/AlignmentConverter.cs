/*
 * Converts Xamarin.Forms LayoutAlignment values to alignment words and back for the bound
 * property; unmatched input maps to Center either way.
 */
using Xamarin.Forms;

internal sealed class AlignmentConverter : PropertyBinding2
{
    public AlignmentConverter(BindableProperty property) : base(property, true)
    {
    }

    /// <summary>
    /// Unboxes the value, so null or a non-LayoutAlignment throws; Start and End always come back
    /// as Left and Right.
    /// </summary>
    protected override object AlignmentToText(object value)
    {
        switch ((LayoutAlignment)value)
        {
            case LayoutAlignment.Start:
                return "Left";
            case LayoutAlignment.Center:
                return "Center";
            case LayoutAlignment.End:
                return "Right";
            case LayoutAlignment.Fill:
                return "Stretch";
            default:
                return "Center";
        }
    }

    /// <summary>
    /// Top and Left share Start, so "Top" converts back as "Left"; a null string falls to default,
    /// Center.
    /// </summary>
    protected override object TextToAlignment(object value)
    {
        switch ((string)value)
        {
            case "Top":
            case "Left":
                return LayoutAlignment.Start;
            case "Center":
                return LayoutAlignment.Center;
            case "Bottom":
            case "Right":
                return LayoutAlignment.End;
            case "Stretch":
                return LayoutAlignment.Fill;
            default:
                return LayoutAlignment.Center;
        }
    }
}
