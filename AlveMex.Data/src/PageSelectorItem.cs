/*
 * Holds one Value and Page pair, both read and written as plain string attributes.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;

    public class PageSelectorItem
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Page { get; set; }
    }
}
