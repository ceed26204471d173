/*
 * Selects one UpnpBelkinLightSwitchAttribute value, stored as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {

    public class UpnpBelkinLightSwitch1Variable : BaseDeviceVariable {
        [XmlAttribute]
        public UpnpBelkinLightSwitchAttribute Attribute { get; set; }
    }
}
