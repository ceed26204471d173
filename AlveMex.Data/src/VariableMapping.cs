/*
 * Maps a Name and Value pair to a VariableName, with all three kept as XML attributes.
 */
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Data {
    public class VariableMapping {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        [XmlAttribute]
        public string VariableName { get; set; }
    }
}
