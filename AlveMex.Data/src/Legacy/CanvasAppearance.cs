/*
 * Canvas background color, written as a CanvasAppearance.Background property element.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class CanvasAppearance
    {
        [XmlElement("CanvasAppearance.Background")]
        public ThemeColorProperty Background { get; set; }
    }
}
