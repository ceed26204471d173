using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a type of variable available for Hue devices.
    /// </summary>
    public class HueVariable : BaseDeviceVariable
    {
        /// <summary>
        /// Category and Attribute are enums saved by member name, so renaming a member breaks
        /// existing files.
        /// </summary>
        [XmlAttribute]
        public HueCategory Category { get; set; }
        [XmlAttribute]
        public string Identifier { get; set; }
        [XmlAttribute]
        public HueAttribute Attribute { get; set; }
    }
}
