/*
 * Wraps one TextSource child element for use as a property element.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;

    public class TextSourceProperty
    {
        [System.Xml.Serialization.XmlElementAttribute("TextSource")]
        public TextSource Value { get; set; }
    }
}
