/*
 * Defines the trigger hierarchy for XML layouts. TriggerBase carries a name attribute and declares
 * EventTrigger and DataTrigger as known subtypes. SettersTrigger adds an abstract Setters list
 * that each concrete trigger overrides, so each can give its own wrapper element name, such as
 * DataTrigger.Setters.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// XmlInclude lets a serializer built for TriggerBase recognize these derived types.
    /// </summary>
    [XmlInclude(typeof(EventTrigger))]
    [XmlInclude(typeof(DataTrigger))]
    public class TriggerBase
    {
        [XmlAttribute(Namespace = "http://schemas.microsoft.com/winfx/2006/xaml")]
        public string Name { get; set; }
    }

    [XmlRoot(Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
    public class Trigger : SettersTrigger
    {
        [XmlAttribute]
        public string Property { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        [XmlArray(nameof(Trigger) + "." + nameof(Setters))]
        public override List<Setter> Setters { get; set; }
    }

    [XmlRoot(Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
    public class DataTrigger : SettersTrigger
    {
        [XmlAttribute]
        public string Value { get; set; }
        [XmlAttribute]
        public string Binding { get; set; }
        /// <summary>
        /// Stored as text rather than bool, unlike VisibilityCondition's flag of the same name.
        /// </summary>
        [XmlAttribute]
        public string IsRegularExpression { get; set; }

        [XmlArray(nameof(DataTrigger) + "." + nameof(Setters))]
        public override List<Setter> Setters { get; set; }
    }

    [XmlRoot(Namespace = "http://schemas.thealvemex.com/winfx/2015/xaml")]
    public class MultiDataTrigger : SettersTrigger
    {
        [XmlArray(nameof(MultiDataTrigger) + "." + nameof(Setters))]
        public override List<Setter> Setters { get; set; }
        [XmlArray(nameof(MultiDataTrigger) + "." + nameof(Conditions))]
        public List<Condition> Conditions { get; set; }
    }

    public abstract class SettersTrigger : TriggerBase
    {
        /// <summary>
        /// XmlIgnore on the abstract member keeps the base from emitting its own element; each
        /// override supplies the XmlArray name instead.
        /// </summary>
        [XmlIgnore]
        public abstract List<Setter> Setters { get; set; }
    }
}
