/*
 * Holds text appearance colours. Each colour sits in a property element, such as
 * TextAppearance.Background, that wraps one ThemeColor child.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;

    public class TextAppearance : AppearanceBase
    {
        
        /// <summary>
        /// These overrides exist to give each colour its TextAppearance-prefixed element name.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("TextAppearance.Background")]
        public override ThemeColorProperty Background { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("TextAppearance.Foreground")]
        public override ThemeColorProperty Foreground { get; set; }
        
        [System.Xml.Serialization.XmlElementAttribute("TextAppearance.Border")]
        public override ThemeColorProperty Border { get; set; }
    }
}
