/*
 * Button drawn from images. It has the same handler, repeat and type attributes as Button, plus
 * Stretch and Padding. Image and appearance each come in normal, on, off and pressed variants, and
 * every one is an ImageButton.X property element.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class ImageButton : BaseControl1
    {
        [XmlAttribute]
        public string Clicked { get; set; }
        [XmlAttribute]
        public string Pressed { get; set; }
        [XmlAttribute]
        public string Released { get; set; }
        /// <summary>
        /// Uniform here and 250 on Interval are starting values with no DefaultValue, so both are
        /// always written, even when unchanged.
        /// </summary>
        [XmlAttribute]
        public Stretch Stretch { get; set; } = Stretch.Uniform;
        [XmlAttribute]
        public int Interval { get; set; } = 250;
        [XmlAttribute]
        public double Increment { get; set; }
        [XmlAttribute]
        public ButtonType ButtonType { get; set; }
        /// <summary>
        /// Padding is kept as text and is not parsed here.
        /// </summary>
        [XmlAttribute]
        public string Padding { get; set; }

        [XmlElement("ImageButton.OnImage")]
        public ImageSourceProperty OnImage { get; set; }
        [XmlElement("ImageButton.OffImage")]
        public ImageSourceProperty OffImage { get; set; }
        [XmlElement("ImageButton.PressedImage")]
        public ImageSourceProperty PressedImage { get; set; }
        [XmlElement("ImageButton.Image")]
        public ImageSourceProperty Image { get; set; }
        [XmlElement("ImageButton.Visibility")]
        public override VisibilityProperty Visibility { get; set; }
        [XmlElement("ImageButton.States")]
        public OnOffStatesProperty States { get; set; }
        [XmlElement("ImageButton.Appearance")]
        public ImageButtonAppearanceProperty Appearance { get; set; }
        [XmlElement("ImageButton.OnAppearance")]
        public ImageButtonAppearanceProperty OnAppearance { get; set; }
        [XmlElement("ImageButton.OffAppearance")]
        public ImageButtonAppearanceProperty OffAppearance { get; set; }
        [XmlElement("ImageButton.PressedAppearance")]
        public ImageButtonAppearanceProperty PressedAppearance { get; set; }
    }
}
