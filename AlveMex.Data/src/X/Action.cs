/*
 * Describes actions as XML data: every action has a name and a list of conditions, and each
 * subclass adds its own attributes, such as a target with a property or method, a binding with an
 * operator and value, an interval, or a script.
 */
using System.Xml;
using System.Xml.Serialization;
using System.Collections.ObjectModel;

namespace AlveMex.Data.X
{
    public abstract class ActionBase
    {
        [XmlAttribute]
        public string Name { get; set; }

        /// <summary>
        /// Serialized as a child element list, not as an attribute.
        /// </summary>
        [XmlArray]
        public ObservableCollection<Condition> Conditions { get; set; }
    }

    public class PropertyAction : ActionBase
    {
        [XmlAttribute]
        public string TargetName { get; set; }

        [XmlAttribute]
        public string Property { get; set; }

        [XmlAttribute]
        public string Value { get; set; }
    }

    public class MethodAction : ActionBase
    {
        [XmlAttribute]
        public string TargetName { get; set; }

        [XmlAttribute]
        public string Method { get; set; }

        [XmlAttribute]
        public string Parameters { get; set; }
    }

    public class DataAction : ActionBase
    {
        [XmlAttribute]
        public string Binding { get; set; }

        /// <summary>
        /// Stays "=" when the XML omits the attribute, since the serializer keeps the initializer
        /// value.
        /// </summary>
        [XmlAttribute]
        public string Operator { get; set; } = "=";

        [XmlAttribute]
        public string Value { get; set; }
    }

    public class DelayAction : ActionBase
    {
        [XmlAttribute]
        public int Interval { get; set; }
    }

    public class ScriptAction : ActionBase
    {
        [XmlAttribute]
        public string Script { get; set; }
    }
}
