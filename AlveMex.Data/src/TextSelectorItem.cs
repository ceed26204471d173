/*
 * Pairs a Value with a Text, both stored as plain string attributes.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;

    public class TextSelectorItem
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Text { get; set; }
    }
}
