/*
 * Device list control. The device types, group and room are plain-text attributes, and visibility
 * and the background appearance are DeviceBrowser.X property elements.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class DeviceBrowser : BaseControl1
    {
        [XmlAttribute]
        public string DeviceTypes { get; set; }
        [XmlAttribute]
        public string Group { get; set; }
        [XmlAttribute]
        public string Room { get; set; }

        [XmlElement("DeviceBrowser.Visibility")]
        public override VisibilityProperty Visibility { get; set; }
        /// <summary>
        /// Holds a DeviceBrowserAppearance (the background).
        /// </summary>
        [XmlElement("DeviceBrowser.Appearance")]
        public DeviceBrowserAppearanceProperty Appearance { get; set; }
    }
}
