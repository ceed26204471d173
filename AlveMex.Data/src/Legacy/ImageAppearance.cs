/*
 * Appearance for Image, naming its three colors as ImageAppearance.X elements. BorderThickness and
 * BorderRadius are not overridden here, so they keep whatever mapping AppearanceBase gives them.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class ImageAppearance : AppearanceBase
    {
        [XmlElement("ImageAppearance.Background")]
        public override ThemeColorProperty Background { get; set; }
        [XmlElement("ImageAppearance.Foreground")]
        public override ThemeColorProperty Foreground { get; set; }
        [XmlElement("ImageAppearance.Border")]
        public override ThemeColorProperty Border { get; set; }
    }
}
