using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a type of variable available for ISCP devices.
    /// </summary>
    public class IscpVariable : BaseDeviceVariable
    {
        /// <summary>
        /// Attribute is free text rather than an enum, so any value loads.
        /// </summary>
        [XmlAttribute]
        public string Attribute { get; set; }
    }
}
