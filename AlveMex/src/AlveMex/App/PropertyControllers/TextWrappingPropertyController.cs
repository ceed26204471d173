/*
 * Converts between the names NoWrap and Wrap and TextWrapping values. Matching is exact, so
 * unknown or null text becomes NoWrap, and an enum value without a case is written back as
 * "NoWrap".
 */
namespace AlveMex.App.PropertyControllers
{
    using Xamarin.Forms;
    using Xamarin.Forms.Extended;

    internal class TextWrappingPropertyController : PropertyControllerBase
    {
        public TextWrappingPropertyController(BindableProperty property)
            : base(property, true)
        {
        }

        protected override object ConvertBack(object value)
        {
            switch ((TextWrapping)value)
            {
                case TextWrapping.NoWrap:
                    return "NoWrap";
                case TextWrapping.Wrap:
                    return "Wrap";
            }

            return "NoWrap";
        }

        protected override object Convert(object value)
        {
            switch ((string)value)
            {
                case "NoWrap":
                    return TextWrapping.NoWrap;
                case "Wrap":
                    return TextWrapping.Wrap;
            }

            return TextWrapping.NoWrap;
        }
    }
}
