using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a type of variable available for Insteon devices.
    /// </summary>
    public class InsteonVariable : BaseDeviceVariable
    {
        /// <summary>
        /// Category is saved by enum member name. Identifier and Attribute are free text and are
        /// not validated.
        /// </summary>
        [XmlAttribute]
        public InsteonCategory Category { get; set; }

        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }
    }
}
