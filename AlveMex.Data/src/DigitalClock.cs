using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// A digital clock.
    /// </summary>
    public class DigitalClock : BaseControl1, IFontControl
    {
        /// <summary>
        /// string format information to use when converting
        /// the current time to its string representation or
        /// yyyyMMddTHH:mm:ddZ for UPNP time format.
        /// </summary>
        [XmlAttribute]
        public string Format { get; set; }

        /// <summary>
        /// Background color.
        /// </summary>
        [XmlAttribute]
        public string Background { get; set; }

        /// <summary>
        /// Foreground color.
        /// </summary>
        [XmlAttribute]
        public string Foreground { get; set; }

        /// <summary>
        /// Gets or sets the boldness of the clock's font.
        /// </summary>
        [XmlAttribute]
        public string FontWeight { get; set; }

        /// <summary>
        /// Gets or sets the style in which the Text is displayed.
        /// </summary>
        [XmlAttribute]
        public string FontStyle { get; set; }

        /// <summary>
        /// Gets or sets the size of the text.
        /// </summary>

        [XmlAttribute]
        public string FontSize { get; set; }

        /// <summary>
        /// Gets or sets the font family of the text.
        /// </summary>
        [XmlAttribute]
        public string FontFamily { get; set; }

        /// <summary>
        /// Allow wrapping if text overflows.
        /// </summary>
        [XmlAttribute]
        public string TextWrapping { get; set; }

        /// <summary>
        /// Specifies if omitted text is addded when text overflows.
        /// </summary>
        [XmlAttribute]
        public string TextTrimming { get; set; }

        /// <summary>
        /// Specifies decorations like underlining and strikethrough.
        /// </summary>
        [XmlAttribute]
        public string TextDecorations { get; set; }

        /// <summary>
        /// Specifies text alignment.
        /// </summary>
        [XmlAttribute]
        public string TextAlignment { get; set; }

        /// <summary>
        /// Refresh interval in ms.
        /// </summary>
        [XmlIgnore]
        public int RefreshInterval { get; set; } = 500;

        /// <summary>
        /// Triggers.
        /// </summary>
        [XmlArray("DigitalClock.Triggers")]
        [XmlArrayItem(typeof(EventTrigger))]
        [XmlArrayItem(typeof(MultiDataTrigger))]
        [XmlArrayItem(typeof(Trigger))]
        [XmlArrayItem(typeof(DataTrigger))]
        public override List<TriggerBase> Triggers { get; set; }
    }
}
