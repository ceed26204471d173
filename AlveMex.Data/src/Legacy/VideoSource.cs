/*
 * Legacy XML shape for a video source: a list of camera selector items and two strings, each
 * string written as an XML attribute.
 */
namespace AlveMex.Data.Legacy
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class VideoSource
    {
        /// <summary>
        /// Serialized as a wrapper element with this dotted name that holds one child element per
        /// item.
        /// </summary>
        [XmlArray("VideoSource.IPCameraSelector")]
        public List<IPCameraSelectorItem> IPCameraSelector { get; set; }

        [XmlAttribute]
        public string IPCameraSelectorVariable { get; set; }

        [XmlAttribute]
        public string IPCamera { get; set; }
    }
}
