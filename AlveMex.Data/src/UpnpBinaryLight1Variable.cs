/*
 * Selects one UpnpBinaryLightAttribute value, stored as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {

    public class UpnpBinaryLight1Variable : BaseDeviceVariable {
        [XmlAttribute]
        public UpnpBinaryLightAttribute Attribute { get; set; }
    }
}
