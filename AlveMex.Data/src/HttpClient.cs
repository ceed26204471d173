/*
 * HTTP source settings: target URI, custom headers, a refresh rate defaulting to 1000, a
 * certificate-error flag and a nested status request element.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class HttpClient : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "HTTP Client";

        [XmlIgnore]
        public override string Logo => "network.png";

        [Editor(EditorType.Unavailable)]
        [XmlAttribute]
        public bool AlternateImplementation { get; set; }

        [XmlAttribute]
        public bool IgnoreCertificateErrors { get; set; }

        [XmlAttribute]
        public string URI { get; set; }

        /// <summary>
        /// Each header becomes an HttpHeader child inside a Headers wrapper; the list starts null
        /// and nothing here creates it.
        /// </summary>
        [XmlArray]
        [XmlArrayItem(typeof(HttpHeader))]
        public ObservableCollection<HttpHeader> Headers { get; set; }

        [XmlAttribute]
        public int RefreshRate { get; set; } = 1000;

        /// <summary>
        /// Written as a child element, since XmlAttribute cannot hold a complex type.
        /// </summary>
        [XmlElement]
        public HttpStatusRequest StatusRequest { get; set; }
    }
}
