/*
 * Background color of a device browser, written under DeviceBrowserAppearance.Background.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class DeviceBrowserAppearance
    {
        [XmlElement("DeviceBrowserAppearance.Background")]
        public ThemeColorProperty Background { get; set; }
    }
}
