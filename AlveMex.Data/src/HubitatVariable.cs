using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a type of variable available for devices connected to a Hubitat Hub.
    /// </summary>
    public class HubitatVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public string DeviceId { get; set; }

        [XmlAttribute]
        public string Capability { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }

        /// <summary>
        /// Defaults to false when the attribute is absent from the XML.
        /// </summary>
        [XmlAttribute]
        public bool IsTimestamp { get; set; }
    }
}
