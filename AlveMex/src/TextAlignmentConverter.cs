/*
 * Translates a Xamarin.Forms TextAlignment to the labels "Left", "Center" and "Right" and back.
 * Start pairs with Left and End with Right, so the labels stay the same whatever the layout
 * direction.
 */
using Xamarin.Forms;

internal sealed class TextAlignmentConverter: PropertyBinding2
{
  public TextAlignmentConverter(BindableProperty p): base(p, true)
  {
  }

  protected override object ToLabel(object value)
  {
    switch((TextAlignment)value)
    {
    case TextAlignment.Start:
      return "Left";
    case TextAlignment.Center:
      return "Center";
    case TextAlignment.End:
      return "Right";
    // Any alignment other than the three named ones is shown as "Left".
    default:
      return "Left";
    }
  }

  protected override object FromLabel(object enumvalue)
  {
    switch((string)enumvalue)
    {
    case "Left":
      return TextAlignment.Start;
    case "Center":
      return TextAlignment.Center;
    case "Right":
      return TextAlignment.End;
    // An unknown or null label becomes Start, matching the Left default used in ToLabel.
    default:
      return TextAlignment.Start;
    }
  }
}
