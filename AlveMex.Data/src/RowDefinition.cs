/*
 * A row definition carries a Height attribute as text and no triggers.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;

    public class RowDefinition : ElementBase
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Height { get; set; }
        
        /// <summary>
        /// Ignored, so triggers are neither written nor read for a row definition.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public override System.Collections.Generic.List<TriggerBase> Triggers{ get; set;}
    }
}
