/*
 * Describes a text label for XML: font, color and text-layout settings are string attributes, and
 * triggers are written as Label.Triggers.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace AlveMex.Data
{
    public class Label : BaseControl1 , IFontControl, ITextControl
    {
        /// <summary>
        /// Text can be given two ways. The Text attribute fills Text, while a Label.Text child
        /// element fills this property with a multi-binding. The two are separate members, and
        /// nothing here merges them.
        /// </summary>
        [XmlElement(nameof(Label) +"."+nameof(Text))]
        public MultiBindingProperty MultiBindingText { get; set; }
        [XmlAttribute] 
        public string Text { get; set; }
        [XmlAttribute]
        public string Background { get; set; }

        [XmlAttribute]
        public string Foreground { get; set; }

        [XmlAttribute]
        public string FontWeight { get; set; }
        [XmlAttribute]
        public string FontStyle { get; set; }
        [XmlAttribute]
        public string FontSize { get; set; }
        [XmlAttribute]
        public string FontFamily { get; set; }
        [XmlAttribute]
        public string TextWrapping { get; set; }
        [XmlAttribute]
        public string TextTrimming { get; set; }
        [XmlAttribute]
        public string TextDecorations { get; set; }
        [XmlAttribute]
        public string TextAlignment { get; set; }
        [XmlArray(nameof(Label) + "." + nameof(Triggers))]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }
}
