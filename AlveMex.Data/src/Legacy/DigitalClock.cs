/*
 * Clock display. Format and alignment are attributes, and visibility and appearance are
 * DigitalClock.X property elements.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class DigitalClock : BaseControl1
    {
        /// <summary>
        /// XmlIgnore keeps this out of the XML, so a loaded clock has 500 until code sets something
        /// else.
        /// </summary>
        [XmlIgnore]
        public int RefreshRate { get; set; } = 500;
        [XmlAttribute]
        public string TextAlignment { get; set; }
        [XmlAttribute]
        public string Format { get; set; }

        [XmlElement("DigitalClock.Visibility")]
        public override VisibilityProperty Visibility { get; set; }
        [XmlElement("DigitalClock.Appearance")]
        public TextAppearanceProperty Appearance { get; set; }
    }
}
