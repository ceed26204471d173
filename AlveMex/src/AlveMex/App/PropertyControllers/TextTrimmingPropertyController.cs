/*
 * Converts between the names None, CharacterEllipsis and WordEllipsis and the matching
 * TextTrimming values; Convert parses text into the enum and ConvertBack writes the enum as the
 * same name, so the three listed values survive a round trip unchanged.
 */
namespace AlveMex.App.PropertyControllers
{
    using Xamarin.Forms;
    using Xamarin.Forms.Extended;

    /// <summary>
    /// Maps text trimming names to TextTrimming and back.
    /// </summary>
    internal class TextTrimmingPropertyController : PropertyControllerBase
    {
        public TextTrimmingPropertyController(BindableProperty property)
            : base(property, true)
        {
        }

        /// <summary>
        /// The value must be a boxed TextTrimming; a null or differently typed value makes the
        /// unboxing cast throw.
        /// </summary>
        protected override object ConvertBack(object value)
        {
            switch ((TextTrimming)value)
            {
                case TextTrimming.None:
                    return "None";
                case TextTrimming.CharacterEllipsis:
                    return "CharacterEllipsis";
                case TextTrimming.WordEllipsis:
                    return "WordEllipsis";
            }

            // Values outside the three listed are written as "None".
            return "None";
        }

        protected override object Convert(object value)
        {
            // Matching is case-sensitive, so "none" or "wordellipsis" falls through to the default
            // below.
            switch ((string)value)
            {
                case "None":
                    return TextTrimming.None;
                case "CharacterEllipsis":
                    return TextTrimming.CharacterEllipsis;
                case "WordEllipsis":
                    return TextTrimming.WordEllipsis;
            }

            // Unrecognized or null names give None.
            return TextTrimming.None;
        }
    }
}
