/*
 * Selects one UpnpMediaRendererAttribute value, stored as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class UpnpMediaRenderer1Variable : BaseDeviceVariable {
        [XmlAttribute]
        public UpnpMediaRendererAttribute Attribute { get; set; }
    }
}
