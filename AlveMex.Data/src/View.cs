/*
 * A root View document is read into this single-child container. It adds only a View.Triggers
 * wrapper to the members of ContentControlBase.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// Root element View in the AlveMex namespace, holding one Content child.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName="View", Namespace="http://schemas.thealvemex.com/winfx/2015/xaml", IsNullable=false)]
    public class View : ContentControlBase
    {
        
        /// <summary>
        /// The children of View.Triggers are read by element name into the four listed kinds, in
        /// XML order.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("View.Triggers")]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(EventTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(MultiDataTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(Trigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(DataTrigger))]
        public override System.Collections.Generic.List<TriggerBase> Triggers { get; set; }
    }
}
