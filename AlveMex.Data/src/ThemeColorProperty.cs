/*
 * Wraps one ThemeColor child element for use as a property element.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;

    public class ThemeColorProperty
    {
        [System.Xml.Serialization.XmlElementAttribute("ThemeColor")]
        public ThemeColor Value { get; set; }
    }
}
