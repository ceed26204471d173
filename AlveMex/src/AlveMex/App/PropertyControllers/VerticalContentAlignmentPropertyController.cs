/*
 * Converts between the names Top, Center, Bottom and Stretch and the bare LayoutAlignment enum
 * rather than LayoutOptions, mapping Top to Start, Bottom to End and Stretch to Fill. Unlike
 * VerticalAlignmentPropertyController, the fallback in both directions is Center. Unknown or null
 * text becomes Center, and an unmatched enum value is written back as "Center".
 */
namespace AlveMex.App.PropertyControllers
{
    using Xamarin.Forms;

    internal class VerticalContentAlignmentPropertyController : PropertyControllerBase
    {
        public VerticalContentAlignmentPropertyController(BindableProperty property)
            : base(property, true)
        {
        }

        protected override object ConvertBack(object value)
        {
            switch ((LayoutAlignment)value)
            {
                case LayoutAlignment.Start:
                    return "Top";
                case LayoutAlignment.Center:
                    return "Center";
                case LayoutAlignment.End:
                    return "Bottom";
                case LayoutAlignment.Fill:
                    return "Stretch";
            }

            return "Center";
        }

        protected override object Convert(object value)
        {
            switch ((string)value)
            {
                case "Top":
                    return LayoutAlignment.Start;
                case "Center":
                    return LayoutAlignment.Center;
                case "Bottom":
                    return LayoutAlignment.End;
                case "Stretch":
                    return LayoutAlignment.Fill;
            }

            return LayoutAlignment.Center;
        }
    }
}
