using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents an HTTP status request.
    /// </summary>
    public class HttpStatusRequest
    {
        /// <summary>
        /// Method is an enum, so it is saved as the member name, and renaming a member breaks saved
        /// files.
        /// </summary>
        [XmlAttribute]
        public HttpMethod Method { get; set; }

        [XmlAttribute]
        public string URI { get; set; }

        [XmlAttribute]
        public string ContentType { get; set; }

        [XmlAttribute]
        public string Content { get; set; }

        /// <summary>
        /// All members are values or strings, so a member-wise copy is independent of the original.
        /// </summary>
        public HttpStatusRequest Copy()
        {
            return (HttpStatusRequest)MemberwiseClone();
        }
    }
}
