/*
 * Addresses a NexiaVariable value by House, Category, Type, Identifier and Attribute, and all five
 * are persisted as XML attribute strings on the base variable.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class NexiaVariable : BaseDeviceVariable {
        [XmlAttribute]
        public string House { get; set; }

        [XmlAttribute]
        public string Category { get; set; }

        [XmlAttribute]
        public string Type { get; set; }

        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }
    }
}
