/*
 * Legacy XML shape for a video control that holds only its visibility and a video source element.
 */
namespace AlveMex.Data.Legacy
{
    using System.Xml.Serialization;

    public class WebVideo : BaseControl1
    {
        [XmlElement("WebVideo.Visibility")]
        public override VisibilityProperty Visibility { get; set; }

        [XmlElement("WebVideo.Source")]
        public VideoSourceProperty Source { get; set; }
    }
}
