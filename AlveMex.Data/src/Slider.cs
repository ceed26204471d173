/*
 * Describes a slider whose range, value, thumb and format settings are kept as text, while its
 * orientation is kept as an enum.
 */
namespace AlveMex.Data
{
    using System.Xml.Serialization;
    
    
    public class Slider : BaseControl1
    {
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Foreground { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Thumb { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ThumbSize { get; set; }
        
        /// <summary>
        /// Minimum, Maximum and Value are strings, so no range check happens. For example, Value
        /// "150" with Maximum "100" is stored as read.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Minimum { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Maximum { get; set; }
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Value { get; set; }
        
        /// <summary>
        /// Unlike the string members, Orientation is an enum. The attribute text must match an enum
        /// member name or reading throws. An absent attribute leaves Horizontal, and because
        /// Orientation is a value type, it is always written.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public Orientation Orientation { get; set; } = AlveMex.Data.Orientation.Horizontal;

        [System.Xml.Serialization.XmlArrayAttribute("Slider.Triggers")]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(EventTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(MultiDataTrigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(Trigger))]
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(DataTrigger))]
        public override System.Collections.Generic.List<TriggerBase> Triggers { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string Format { get; set; }
    }
}
