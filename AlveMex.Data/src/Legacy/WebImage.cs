/*
 * Legacy XML shape for an image taken from a URL or UrlVariable attribute, with a refresh trigger
 * element and a refresh rate.
 */
namespace AlveMex.Data.Legacy
{
    using System.Xml.Serialization;

    public class WebImage : BaseControl1
    {
        [XmlAttribute]
        public string URL { get; set; }

        [XmlAttribute]
        public string UrlVariable { get; set; }

        [XmlElement("WebImage.Visibility")]
        public override VisibilityProperty Visibility { get; set; }

        [XmlElement("WebImage.RefreshTrigger")]
        public TriggerProperty RefreshTrigger { get; set; }

        /// <summary>
        /// Uses the same -1 starting value as WebBrowser.RefreshRate, which is kept when the
        /// attribute is missing.
        /// </summary>
        [XmlAttribute]
        public int RefreshRate { get; set; } = -1;
    }
}
