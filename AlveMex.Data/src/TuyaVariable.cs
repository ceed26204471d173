/*
 * Locates a TuyaVariable value by TuyaCategory plus Identifier and Attribute strings, each stored
 * as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {

    public class TuyaVariable : BaseDeviceVariable {
        [XmlAttribute]
        public TuyaCategory Category { get; set; }

        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }
    }
}
