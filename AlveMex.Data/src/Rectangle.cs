/*
 * Rectangle adds only its own trigger wrapper name to what Shape provides.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;

    public class Rectangle : Shape
    {
        /// <summary>
        /// Triggers go in a Rectangle.Triggers element, which holds only the four listed trigger
        /// kinds.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("Rectangle.Triggers")]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(EventTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(MultiDataTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(Trigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(DataTrigger))]
        public override System.Collections.Generic.List<TriggerBase> Triggers { get; set; }
    }
}
