/*
 * Holds one Variable attribute, stored as raw text.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;

    public class TextArgument
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Variable { get; set; }
    }
}
