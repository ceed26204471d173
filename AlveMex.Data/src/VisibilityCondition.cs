/*
 * Condition with a variable name and expected value; regular-expression matching defaults to true
 * when the attribute is absent.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class VisibilityCondition
    {
        [XmlAttribute]
        public string VisibleValue { get; set; }

        [XmlAttribute]
        public string Variable { get; set; }

        [XmlAttribute]
        public bool IsRegularExpression { get; set; } = true;
    }
}
