/*
 * Pairs an Id string with a SonosAttribute enum value, both stored as XML attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class SonosVariable : BaseDeviceVariable {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public SonosAttribute Attribute { get; set; }
    }
}
