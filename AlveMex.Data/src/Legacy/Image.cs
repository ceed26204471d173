/*
 * Image control with a source, optional on and off images, on/off states and matching appearances,
 * all as Image.X property elements. Stretch is an attribute.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class Image : BaseControl1
    {
        /// <summary>
        /// Uniform is the starting value. Because there is no DefaultValue, it is always written,
        /// as the enum member name.
        /// </summary>
        [XmlAttribute]
        public Stretch Stretch { get; set; } = Stretch.Uniform;

        [XmlElement("Image.Source")]
        public ImageSourceProperty Source { get; set; }
        [XmlElement("Image.Visibility")]
        public override VisibilityProperty Visibility { get; set; }
        [XmlElement("Image.Appearance")]
        public ImageAppearanceProperty Appearance { get; set; }
        [XmlElement("Image.OnImage")]
        public ImageSourceProperty OnImage { get; set; }
        [XmlElement("Image.OffImage")]
        public ImageSourceProperty OffImage { get; set; }
        [XmlElement("Image.States")]
        public OnOffStatesProperty States { get; set; }
        [XmlElement("Image.OnAppearance")]
        public ImageAppearanceProperty OnAppearance { get; set; }
        [XmlElement("Image.OffAppearance")]
        public ImageAppearanceProperty OffAppearance { get; set; }
    }
}
