/*
 * Locates a RussoundVariable value by a RussoundCategory enum plus Identifier and Attribute
 * strings, all stored as XML attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data {

    public class RussoundVariable : BaseDeviceVariable {
        [XmlAttribute]
        public RussoundCategory Category { get; set; }

        [XmlAttribute]
        public string Identifier { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }
    }
}
