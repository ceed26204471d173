/*
 * Defines list entries for combo boxes and grid views. Each entry has a value, an icon and a plain
 * text attribute. Each subclass maps the shared multi-binding text and its triggers to child
 * elements named after itself.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace AlveMex.Data
{
    
    public abstract class ListItem : ElementBase, ITextControl
    {
        [XmlAttribute]
        public string Value { get; set; }
        /// <summary>
        /// Ignored on the base. Each override below gives the element its own name, such as
        /// ComboBoxItem.Text or GridViewItem.Text, so the same member is written under the
        /// subclass's name.
        /// </summary>
        [XmlIgnore] 
        public abstract MultiBindingProperty MultiBindingText { get; set; }
        [XmlAttribute]
        public string Icon { get; set; }
        [XmlAttribute]
        public string Text { get; set; }
    }
    public class ComboBoxItem : ListItem
    {
        [XmlElement(nameof(ComboBoxItem) + "." + nameof(Text))]
        public override MultiBindingProperty MultiBindingText { get; set; }
        [XmlArray(nameof(ComboBoxItem) + "." + nameof(Triggers))]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }
    public class GridViewItem : ListItem
    {
        [XmlElement(nameof(GridViewItem) + "." + nameof(Text))]
        public override MultiBindingProperty MultiBindingText { get; set; }
        [XmlArray(nameof(GridViewItem) + "." + nameof(Triggers))]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }
}
