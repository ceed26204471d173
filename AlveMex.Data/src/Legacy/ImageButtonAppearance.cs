/*
 * Appearance for ImageButton. Its three colors are ImageButtonAppearance.X property elements, and
 * its border thickness and radius are attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class ImageButtonAppearance : AppearanceBase
    {
        [XmlElement("ImageButtonAppearance.Background")]
        public override ThemeColorProperty Background { get; set; }
        [XmlElement("ImageButtonAppearance.Foreground")]
        public override ThemeColorProperty Foreground { get; set; }
        [XmlElement("ImageButtonAppearance.Border")]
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
