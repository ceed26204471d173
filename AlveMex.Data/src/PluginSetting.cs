/*
 * One name-value pair of a plugin's settings, with both parts stored as XML attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class PluginSetting {
        [XmlAttribute]
        public string Name { get; set; }
        
        [XmlAttribute]
        public string Value { get; set; }
    }
}
