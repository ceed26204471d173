using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a type of variable available for LIFX devices.
    /// </summary>
    public class LifxVariable : BaseDeviceVariable
    {
        /// <summary>
        /// Category and Attribute are enums saved by member name, so renaming a member breaks
        /// existing files.
        /// </summary>
        [XmlAttribute]
        public LifxCategory Category { get; set; }

        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public LifxAttribute Attribute { get; set; }
    }
}
