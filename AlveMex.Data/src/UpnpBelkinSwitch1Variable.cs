/*
 * Selects one UpnpBelkinSwitchAttribute value, stored as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {

    public class UpnpBelkinSwitch1Variable : BaseDeviceVariable {
        [XmlAttribute]
        public UpnpBelkinSwitchAttribute Attribute { get; set; }
    }
}
