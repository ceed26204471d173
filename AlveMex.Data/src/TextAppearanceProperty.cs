/*
 * Wraps one TextAppearance child element so that it can sit inside a property element.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;

    public class TextAppearanceProperty
    {
        [System.Xml.Serialization.XmlElementAttribute("TextAppearance")]
        public TextAppearance Value { get; set; }
    }
}
