/*
 * Names a UPnP state variable, service id and action, and all three are persisted as XML attribute
 * strings.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class UpnpVariable : BaseDeviceVariable {
        [XmlAttribute]
        public string StateVariable { get; set; }

        [XmlAttribute]
        public string ServiceID { get; set; }

        [XmlAttribute]
        public string Action { get; set; }
    }
}
