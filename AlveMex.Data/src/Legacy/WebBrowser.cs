/*
 * Legacy XML shape for a browser control, with HTML, URL and UrlVariable strings as attributes,
 * back, forward and refresh triggers as dotted child elements, and a refresh rate.
 */
namespace AlveMex.Data.Legacy
{
    using System.Xml.Serialization;

    public class WebBrowser : BaseControl1
    {
        [XmlElement("WebBrowser.Visibility")]
        public override VisibilityProperty Visibility { get; set; }

        [XmlAttribute]
        public string Html { get; set; }

        [XmlAttribute]
        public string Url { get; set; }

        [XmlAttribute]
        public string UrlVariable { get; set; }

        /// <summary>
        /// Each trigger is its own child element, and one that is missing from the document stays
        /// null.
        /// </summary>
        [XmlElement("WebBrowser.GoBackTrigger")]
        public TriggerProperty GoBackTrigger { get; set; }

        [XmlElement("WebBrowser.GoForwardTrigger")]
        public TriggerProperty GoForwardTrigger { get; set; }

        [XmlElement("WebBrowser.RefreshTrigger")]
        public TriggerProperty RefreshTrigger { get; set; }

        /// <summary>
        /// Starts at -1, which remains if the attribute is absent on load, and as an int it is
        /// always written out on save.
        /// </summary>
        [XmlAttribute]
        public int RefreshRate { get; set; } = -1;
    }
}
