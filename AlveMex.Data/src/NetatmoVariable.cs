/*
 * Persists the three keys of a NetatmoVariable, DeviceID, ModuleID and Attribute, as XML
 * attributes on top of the base variable.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class NetatmoVariable : BaseDeviceVariable {
        [XmlAttribute]
        public string DeviceID { get; set; }

        [XmlAttribute]
        public string ModuleID { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }
    }
}
