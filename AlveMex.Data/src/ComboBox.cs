using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Pop-up combo box.
    /// </summary>
    public class ComboBox : BaseSelector
    {
        /// <summary>
        /// Items.
        /// </summary>
        [XmlArray("ComboBox.Items")]
        [XmlArrayItem(typeof(ComboBoxItem))]
        public override List<ListItem> Items { get; set; }
        /// <summary>
        /// Triggers.
        /// </summary>
        [XmlArray("ComboBox.Triggers")]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }
}
