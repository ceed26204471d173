/*
 * Holds one HTTP-driven variable as XML attributes: the request to send (method, URI, content type
 * and body) and where to read the resulting status (StatusSource plus StatusPath).
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a type of variable available for HTTP devices.
    /// </summary>
    public class HttpVariable : BaseDeviceVariable
    {
        /// <summary>
        /// Edited in a rich-text box, so multi-line payloads can be entered.
        /// </summary>
        [Editor(EditorType.RichTextBox)]
        [XmlAttribute]
        public string Content { get; set; }

        [XmlAttribute]
        public string ContentType { get; set; }

        [XmlAttribute]
        public HttpMethod Method { get; set; }

        [XmlAttribute]
        public string URI { get; set; }

        [XmlAttribute]
        public HttpStatusSource StatusSource { get; set; }

        [XmlAttribute]
        public string StatusPath { get; set; }

        [XmlAttribute]
        public string Description { get; set; }
    }
}
