using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Hue or color temperature picker.
    /// </summary>
    public class ColorTemperaturePicker : BaseControl1
    {
        /// <summary>
        /// Color temperature binding.
        /// </summary>
        [XmlAttribute]
        public string ColorTemperature { get; set; }

        /// <summary>
        ///Triggers.
        /// </summary>
        [XmlArray("ColorTemperaturePicker.Triggers")]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }
}
