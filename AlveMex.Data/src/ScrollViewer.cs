/*
 * A single-child container with scroll bar visibility and background attributes, all plain
 * strings, plus its own trigger wrapper.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;

    public class ScrollViewer : ContentControlBase
    {
        /// <summary>
        /// Visibility values are not checked here, so any text, such as "Auto", is kept.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string HorizontalScrollBarVisibility { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string VerticalScrollBarVisibility { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Background { get; set; }

        /// <summary>
        /// The trigger wrapper element is ScrollViewer.Triggers.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("ScrollViewer.Triggers")]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(EventTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(MultiDataTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(Trigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(DataTrigger))]
        public override System.Collections.Generic.List<TriggerBase> Triggers { get; set; }
    }
}
