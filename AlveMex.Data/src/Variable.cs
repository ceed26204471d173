/*
 * Minimal serializable type holding one variable name as an XML attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class Variable
    {
        [XmlAttribute]
        public string VariableName { get; set; }
    }
}
