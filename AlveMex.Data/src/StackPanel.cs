/*
 * A panel with Background and Orientation kept as text attributes, plus a StackPanel.Triggers
 * wrapper beside its child items.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;
    
    /// <summary>
    /// Orientation here is a string, unlike the enum on Slider, so any text is accepted. An absent
    /// attribute leaves it null.
    /// </summary>
    public class StackPanel : Panel
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Background { get; set; }
        
        /// <summary>
        /// Gets or sets the Orientation property.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Orientation { get; set; }

        [System.Xml.Serialization.XmlArrayAttribute("StackPanel.Triggers")]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(EventTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(MultiDataTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(Trigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(DataTrigger))]
        public override System.Collections.Generic.List<TriggerBase> Triggers { get; set; }
    }
}
