/*
 * Describes a condition stored as XML attributes; every field, including the regular-expression
 * flag, is a string, so callers must parse it.
 */
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Data.X
{
    public class Condition
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlAttribute]
        public string Binding { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        [XmlAttribute]
        public string IsRegularExpression { get; set; }
    }
}
