/*
 * Describes a radio button through attributes for text, colours and font settings, plus a group
 * name, a multi-binding text element and a trigger list. Every attribute is a string kept exactly
 * as read.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;

    public class RadioButton : BaseControl1, IFontControl, ITextControl
    {
        /// <summary>
        /// GroupName is stored as raw text with no check. An absent attribute leaves it null.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string GroupName { get; set; }
        
        /// <summary>
        /// The trigger wrapper is RadioButton.Triggers. Only the four listed kinds are read or
        /// written.
        /// </summary>
        [System.Xml.Serialization.XmlArrayAttribute("RadioButton.Triggers")]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(EventTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(MultiDataTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(Trigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(DataTrigger))]
        public override System.Collections.Generic.List<TriggerBase> Triggers { get; set; }
        
        /// <summary>
        /// The RadioButton.Text element and the Text attribute are separate members. A document may
        /// carry either or both, and nothing here prefers one over the other.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("RadioButton.Text")]
        public MultiBindingProperty MultiBindingText { get; set; }
        
        /// <summary>
        /// Gets or sets the Text property.
        /// </summary>        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Text { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Background { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Foreground { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FontWeight { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FontStyle { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FontSize { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FontFamily { get; set; }
    }
}
