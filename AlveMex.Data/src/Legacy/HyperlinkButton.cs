/*
 * Text link control whose target is a page name or a URI attribute, both plain strings. Text,
 * visibility and appearance are HyperlinkButton.X elements.
 */
using System.Xml.Serialization;

namespace AlveMex.Data.Legacy
{
    public class HyperlinkButton : BaseControl1
    {
        [XmlAttribute]
        public string TextAlignment { get; set; }
        [XmlAttribute]
        public string NavigatePage { get; set; }
        [XmlAttribute]
        public string NavigateUri { get; set; }

        [XmlElement("HyperlinkButton.Text")]
        public TextSourceProperty Text { get; set; }
        [XmlElement("HyperlinkButton.Visibility")]
        public override VisibilityProperty Visibility { get; set; }
        [XmlElement("HyperlinkButton.Appearance")]
        public TextAppearanceProperty Appearance { get; set; }
    }
}
