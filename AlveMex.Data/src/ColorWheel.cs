using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Circular color wheel.
    /// </summary>
    public class ColorWheel : BaseControl1
    {
        /// <summary>
        /// Color value or binding.
        /// </summary>
        [XmlAttribute]
        public string Color { get; set; }

        /// <summary>
        /// Triggers.
        /// </summary>
        [XmlArray("ColorWheel.Triggers")]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }
}
