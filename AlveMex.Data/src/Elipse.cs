using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Base for shapes like elipse and rectangle.
    /// </summary>
    public abstract class Shape : BaseControl1
    {
        /// <summary>
        /// Fill color.
        /// </summary>
        [XmlAttribute]
        public string Fill { get; set; }

        /// <summary>
        /// Border color.
        /// </summary>
        [XmlAttribute]
        public string Stroke { get; set; }

        /// <summary>
        /// Border thickness.
        /// </summary>
        [XmlAttribute]
        public string StrokeThickness { get; set; }
    }

    /// <summary>
    /// Ellipse shape.
    /// </summary>
    public class Ellipse : Shape
    {
        /// <summary>
        /// Triggers.
        /// </summary>
        [XmlArray("Ellipse.Triggers")]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }
}
