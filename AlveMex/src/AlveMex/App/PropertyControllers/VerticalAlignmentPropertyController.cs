/*
 * Converts between the names Top, Center, Bottom and Stretch and LayoutOptions, mapping Top to
 * Start, Bottom to End and Stretch to Fill. ConvertBack reads only the Alignment part, so
 * LayoutOptions.StartAndExpand is written back as "Top", the same as Start. Unknown or null text
 * becomes Fill, and an unmatched alignment is written back as "Stretch".
 */
namespace AlveMex.App.PropertyControllers
{
    using Xamarin.Forms;

    internal class VerticalAlignmentPropertyController : PropertyControllerBase
    {
        public VerticalAlignmentPropertyController(BindableProperty property)
            : base(property, true)
        {
        }

        protected override object ConvertBack(object value)
        {
            switch (((LayoutOptions)value).Alignment)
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

            return "Stretch";
        }

        protected override object Convert(object value)
        {
            switch ((string)value)
            {
                case "Top":
                    return LayoutOptions.Start;
                case "Center":
                    return LayoutOptions.Center;
                case "Bottom":
                    return LayoutOptions.End;
                case "Stretch":
                    return LayoutOptions.Fill;
            }

            return LayoutOptions.Fill;
        }
    }
}
