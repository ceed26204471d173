/*
 * XML model of a trigger that names an event and holds a list of conditions and a list of actions.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    [XmlRoot(Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
    public class EventTrigger : TriggerBase
    {
        [XmlAttribute]
        public string Event { get; set; }

        [XmlArray(nameof(EventTrigger) + "." + nameof(Conditions))]
        public List<Condition> Conditions { get; set; }

        /// <summary>
        /// Only the five listed action types can be read from or written to this list; any other
        /// ActionBase subclass makes the serializer fail.
        /// </summary>
        [XmlArray(nameof(EventTrigger) + "." + nameof(Actions))]
        [XmlArrayItem(typeof(DataAction))]
        [XmlArrayItem(typeof(DelayAction))]
        [XmlArrayItem(typeof(MethodAction))]
        [XmlArrayItem(typeof(PropertyAction))]
        [XmlArrayItem(typeof(ScriptAction))]
        public List<ActionBase> Actions { get; set; }
    }

}
