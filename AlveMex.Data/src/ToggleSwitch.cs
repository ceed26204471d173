/*
 * Adds toggle-specific attributes and its own triggers wrapper element to BaseControl1 for
 * XmlSerializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class ToggleSwitch : BaseControl1
    {
        [XmlAttribute]
        public string Foreground
        {
            get;
            set;
        }

        /// <summary>
        /// Each listed item type is written as an element named after that type, which lets the
        /// reader rebuild the matching TriggerBase subclass from the element name.
        /// </summary>
        [XmlArray("ToggleSwitch.Triggers")]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers
        {
            get;
            set;
        }

        [XmlAttribute]
        public string IsChecked
        {
            get;
            set;
        }
    }
}
