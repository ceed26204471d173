/*
 * Addresses a SmartThingsVariable value by category, device id, capability, attribute, attribute
 * field and routine, and all six are saved as XML attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class SmartThingsVariable : BaseDeviceVariable {
        [XmlAttribute]
        public SmartThingsCategory Category { get; set; }

        [XmlAttribute]
        public string DeviceID { get; set; }

        [XmlAttribute]
        public string Capability { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }

        [XmlAttribute]
        public string AttributeField { get; set; }

        [XmlAttribute]
        public string Routine { get; set; }
    }
}
