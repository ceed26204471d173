/*
 * Holds a trigger's name, binding, value and regular-expression flag as XML attributes, with the
 * same string-only fields as Condition.
 */
using System.Xml;
using System.Xml.Serialization;

namespace AlveMex.Data.X
{
    public class Trigger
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
