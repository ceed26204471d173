/*
 * Selects one UpnpMediaServerAttribute value, stored as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class UpnpMediaServer1Variable : BaseDeviceVariable {
        [XmlAttribute]
        public UpnpMediaServerAttribute Attribute { get; set; }
    }
}
