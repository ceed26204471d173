using System.Xml.Serialization;

namespace AlveMex.Net.Upnp.Data
{
    /// <summary>
    /// Root UPnP tag.
    /// </summary>
    [XmlType("root")]
    public class Root
    {
        /// <summary>
        /// Root tag attributes.
        /// </summary>
        [XmlAttribute("configId")]
        public string ConfigurationId { get; set; }

        /// <summary>
        /// The device definition specification version.
        /// </summary>
        [XmlElement("specVersion")]
        public SpecVersion SpecVersion { get; set; }

        /// <summary>
        /// The hub device.
        /// </summary>
        [XmlElement("device")]
        public Device RootDevice { get; set; }
    }
}
