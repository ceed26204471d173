/*
 * Converts between the names None, Underline and Strikethrough and TextDecorations values. Convert
 * turns unrecognised or null text into None. ConvertBack names only the three single members, so
 * any other value, a combination of flags included, is written back as "None".
 */
namespace AlveMex.App.PropertyControllers
{
    using Xamarin.Forms;

    internal class TextDecorationsPropertyController : PropertyControllerBase
    {
        public TextDecorationsPropertyController(BindableProperty property)
            : base(property, true)
        {
        }

        protected override object ConvertBack(object value)
        {
            switch ((TextDecorations)value)
            {
                case TextDecorations.None:
                    return "None";
                case TextDecorations.Underline:
                    return "Underline";
                case TextDecorations.Strikethrough:
                    return "Strikethrough";
            }

            return "None";
        }

        protected override object Convert(object value)
        {
            switch ((string)value)
            {
                case "None":
                    return TextDecorations.None;
                case "Underline":
                    return TextDecorations.Underline;
                case "Strikethrough":
                    return TextDecorations.Strikethrough;
            }

            return TextDecorations.None;
        }
    }
}
