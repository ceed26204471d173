/*
 * Converts between the names Horizontal and Vertical and StackOrientation values. Matching is
 * exact and case-sensitive, so any other text, null included, becomes Vertical. An enum value
 * without a case is written back as "Vertical", so Vertical is the fallback in both directions.
 */
namespace AlveMex.App.PropertyControllers
{
    using Xamarin.Forms;

    internal class StackOrientationPropertyController : PropertyControllerBase
    {
        public StackOrientationPropertyController(BindableProperty property)
            : base(property, true)
        {
        }

        protected override object ConvertBack(object value)
        {
            switch ((StackOrientation)value)
            {
                case StackOrientation.Vertical:
                    return "Vertical";
                case StackOrientation.Horizontal:
                    return "Horizontal";
            }

            return "Vertical";
        }

        protected override object Convert(object value)
        {
            switch ((string)value)
            {
                case "Horizontal":
                    return StackOrientation.Horizontal;
                case "Vertical":
                    return StackOrientation.Vertical;
            }

            return StackOrientation.Vertical;
        }
    }
}
