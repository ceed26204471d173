/*
 * Identifies a plugin value by DeviceID, Capability and Attribute, each persisted as an XML
 * attribute on the base variable.
 */
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace AlveMex.Data {

    public class PluginVariable : BaseDeviceVariable {
        [XmlAttribute]
        public string DeviceID { get; set; }

        [XmlAttribute]
        public string Capability { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }
    }
}
