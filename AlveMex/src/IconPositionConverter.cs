/*
 * Converts an IconPosition to its name and back for the given bindable property, with Left as the
 * fallback in both directions.
 */
using Xamarin.Forms;
using Xamarin.Forms.Extended;

internal sealed class IconPositionConverter : PropertyBinding2
{
    public IconPositionConverter(BindableProperty p_BindableProperty) : base(p_BindableProperty, true)
    {
    }

    protected override object ConvertIconPositionToName(object p_Value)
    {
        switch ((IconPosition)p_Value)
        {
            case IconPosition.Top:
                return "Top";
            case IconPosition.Right:
                return "Right";
            // Left and any value other than Top or Right become "Left".
            default:
                return "Left";
        }
    }

    protected override object ConvertNameToIconPosition(object p_Value)
    {
        switch ((string)p_Value)
        {
            case "Left":
                return IconPosition.Left;
            case "Top":
                return IconPosition.Top;
            case "Right":
                return IconPosition.Right;
            // A null or unrecognized name also yields Left, since a null string matches no case.
            default:
                return IconPosition.Left;
        }
    }
}
