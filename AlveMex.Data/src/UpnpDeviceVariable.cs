/*
 * Pairs an Id string with an UpnpDeviceAttribute enum value, both stored as XML attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class UpnpDeviceVariable : BaseDeviceVariable {
        [XmlAttribute]
        public string Id { get; set; }

        [XmlAttribute]
        public UpnpDeviceAttribute Attribute { get; set; }
    }
}
