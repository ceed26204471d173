/*
 * Appearance for Button. Its three colors map to ButtonAppearance.X property elements, and its
 * border thickness and radius map to attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class ButtonAppearance : AppearanceBase
    {
        [XmlElement("ButtonAppearance.Background")]
        public override ThemeColorProperty Background { get; set; }
        [XmlElement("ButtonAppearance.Foreground")]
        public override ThemeColorProperty Foreground { get; set; }
        [XmlElement("ButtonAppearance.Border")]
        public override ThemeColorProperty Border { get; set; }
        /// <summary>
        /// These doubles have no DefaultValue, so they are always written, as 0 when unset.
        /// </summary>
        [XmlAttribute]
        public override double BorderThickness { get; set; }
        [XmlAttribute]
        public override double BorderRadius { get; set; }
    }
}
