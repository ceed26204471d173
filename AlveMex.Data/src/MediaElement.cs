/*
 * Describes a media player control for XML: playback flags and the source are string attributes,
 * and the source can also come from a multi-binding child element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace AlveMex.Data
{
    public class MediaElement : BaseControl1
    {
        [XmlAttribute]
        public string AutoPlay { get; set; }

        [XmlAttribute]
        public string AreTransportControlsEnabled { get; set; }

        [XmlAttribute]
        public string IsLooping { get; set; }

        [XmlAttribute]
        public string IsMuted { get; set; }

        [XmlAttribute]
        public string Source { get; set; }

        /// <summary>
        /// Filled from a MediaElement.Source child element. The plain Source attribute is a
        /// separate member, and both may be present.
        /// </summary>
        [XmlElement(nameof(MediaElement) + "." + nameof(Source))]
        public MultiBindingProperty MultiBindingSource { get; set; }

        [XmlArray(nameof(MediaElement) + "." + nameof(Triggers))]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }

        /// <summary>
        /// Unlike the other settings, Stretch is a typed enum. It starts at Uniform, and Background
        /// starts as an opaque ARGB hex color, so a new instance carries both values before any XML
        /// is read.
        /// </summary>
        [XmlAttribute]
        public Stretch Stretch { get; set; } = Stretch.Uniform;

        [XmlAttribute]
        public string Background { get; set; } = "#FF000000";
    }
}
