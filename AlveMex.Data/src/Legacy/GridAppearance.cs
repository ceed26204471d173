/*
 * Grid background color, written under GridAppearance.Background.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class GridAppearance
    {
        [XmlElement("GridAppearance.Background")]
        public ThemeColorProperty Background { get; set; }
    }
}
