/*
 * Describes a text box through string attributes for keyboard, text, colours and font size, plus a
 * TextBox.Triggers wrapper.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;
    
    public class TextBox : BaseControl1
    {
        /// <summary>
        /// Keyboard is raw text, and no set of allowed values is checked here.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Keyboard { get; set; }
        
        /// <summary>
        /// Text is stored as written. An absent attribute leaves it null, while Text="" gives an
        /// empty string.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Text { get; set; }
        
        /// <summary>
        /// Gets or sets the Background property.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Background { get; set; }
        
        /// <summary>
        /// Gets or sets the Foreground property.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Foreground { get; set; }
        
        /// <summary>
        /// FontSize is a string, so "12" and "12px" are both kept as read.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string FontSize { get; set; }

        [System.Xml.Serialization.XmlArrayAttribute("TextBox.Triggers")]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(EventTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(MultiDataTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(Trigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(DataTrigger))]
        public override System.Collections.Generic.List<TriggerBase> Triggers { get; set; }
    }
}
