/*
 * Maps between the names Hidden, Visible and Disabled and ExtendedScrollBarVisibility values.
 * Convert turns a name into the enum value, and ConvertBack turns the enum value back into its
 * name. Matching is exact and case-sensitive, so "visible" or null text becomes Disabled rather
 * than throwing. Any enum value without a case is also written back as "Disabled", which makes
 * Disabled the fallback in both directions.
 */
namespace AlveMex.App.PropertyControllers
{
    using Xamarin.Forms;
    using Xamarin.Forms.Extended;

    internal class ScrollBarVisibilityPropertyController : PropertyControllerBase
    {
        public ScrollBarVisibilityPropertyController(BindableProperty property)
            : base(property, true)
        {
        }

        protected override object ConvertBack(object value)
        {
            switch ((ExtendedScrollBarVisibility)value)
            {
                case ExtendedScrollBarVisibility.Hidden:
                    return "Hidden";
                case ExtendedScrollBarVisibility.Visible:
                    return "Visible";
                case ExtendedScrollBarVisibility.Disabled:
                    return "Disabled";
            }

            return "Disabled";
        }

        protected override object Convert(object value)
        {
            switch ((string)value)
            {
                case "Hidden":
                    return ExtendedScrollBarVisibility.Hidden;
                case "Visible":
                    return ExtendedScrollBarVisibility.Visible;
                case "Disabled":
                    return ExtendedScrollBarVisibility.Disabled;
            }

            return ExtendedScrollBarVisibility.Disabled;
        }
    }
}
