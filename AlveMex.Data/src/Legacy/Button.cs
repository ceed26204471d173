/*
 * Legacy push button serialized as a Button element. Handler names, repeat settings and the button
 * type are attributes. Visibility, on/off states, and the texts and appearances for the normal,
 * on, off and pressed cases are property elements named Button.X.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class Button : BaseControl1
    {
        [XmlAttribute]
        public string Clicked { get; set; }
        [XmlAttribute]
        public string Pressed { get; set; }
        [XmlAttribute]
        public string Released { get; set; }
        /// <summary>
        /// Starts at 250 and has no DefaultValue, so it is written every time, even when unchanged.
        /// </summary>
        [XmlAttribute]
        public int Interval { get; set; } = 250;
        [XmlAttribute]
        public double Increment { get; set; }
        /// <summary>
        /// Written as the name of the enum member.
        /// </summary>
        [XmlAttribute]
        public ButtonType ButtonType { get; set; }

        /// <summary>
        /// The property-element form gives the base's ignored Visibility a name for this control.
        /// </summary>
        [XmlElement("Button.Visibility")]
        public override VisibilityProperty Visibility { get; set; }
        [XmlElement("Button.States")]
        public OnOffStatesProperty States { get; set; }
        [XmlElement("Button.Text")]
        public TextSourceProperty Text { get; set; }
        [XmlElement("Button.OnText")]
        public TextSourceProperty OnText { get; set; }
        [XmlElement("Button.OffText")]
        public TextSourceProperty OffText { get; set; }
        [XmlElement("Button.PressedText")]
        public TextSourceProperty PressedText { get; set; }
        [XmlElement("Button.Appearance")]
        public ButtonAppearanceProperty Appearance { get; set; }
        [XmlElement("Button.OnAppearance")]
        public ButtonAppearanceProperty OnAppearance { get; set; }
        [XmlElement("Button.OffAppearance")]
        public ButtonAppearanceProperty OffAppearance { get; set; }
        [XmlElement("Button.PressedAppearance")]
        public ButtonAppearanceProperty PressedAppearance { get; set; }
    }
}
