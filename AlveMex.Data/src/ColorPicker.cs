using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// RGBW color picker.
    /// </summary>
    public class ColorPicker : BaseControl1
    {
        /// <summary>
        /// Color binding.
        /// </summary>
        [XmlAttribute]
        public string Color { get; set; }

        /// <summary>
        ///Triggers.
        /// </summary>
        [XmlArray("ColorPicker.Triggers")]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }
}
