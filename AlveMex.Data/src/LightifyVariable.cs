using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a type of variable available for Lightify devices.
    /// </summary>
    public class LightifyVariable : BaseDeviceVariable
    {
        /// <summary>
        /// Category is a string here, not an enum, so any text loads.
        /// </summary>
        [XmlAttribute]
        public string Category { get; set; }

        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }
    }
}
