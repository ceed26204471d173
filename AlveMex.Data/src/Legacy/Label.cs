/*
 * Text label with trimming, alignment and wrapping attributes. Label.X elements hold the text,
 * visibility, appearance and on/off states, plus the on and off variants of the text and
 * appearance.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class Label : BaseControl1
    {
        /// <summary>
        /// Strings with no DefaultValue are written whenever they are non-null, so this starting
        /// value appears in every saved label unless it is set to null.
        /// </summary>
        [XmlAttribute]
        public string TextTrimming { get; set; } = "CharacterEllipsis";
        [XmlAttribute]
        public string TextAlignment { get; set; }
        [XmlAttribute]
        public string TextWrapping { get; set; }

        [XmlElement("Label.Text")]
        public TextSourceProperty Text { get; set; }
        [XmlElement("Label.Visibility")]
        public override VisibilityProperty Visibility { get; set; }
        [XmlElement("Label.Appearance")]
        public TextAppearanceProperty Appearance { get; set; }
        [XmlElement("Label.States")]
        public OnOffStatesProperty States { get; set; }
        [XmlElement("Label.OnText")]
        public TextSourceProperty OnText { get; set; }
        [XmlElement("Label.OffText")]
        public TextSourceProperty OffText { get; set; }
        [XmlElement("Label.OnAppearance")]
        public TextAppearanceProperty OnAppearance { get; set; }
        [XmlElement("Label.OffAppearance")]
        public TextAppearanceProperty OffAppearance { get; set; }
    }
}
