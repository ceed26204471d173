using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a type of variable available for KNX devices.
    /// </summary>
    public class KnxVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public string DatapointType { get; set; }
        /// <summary>
        /// Both group addresses default to "0/0/0". They are plain strings and are not validated
        /// here.
        /// </summary>
        [XmlAttribute]
        public string WriteAddress { get; set; } = "0/0/0";
        [XmlAttribute]
        public string ReadAddress { get; set; } = "0/0/0";
    }
}
