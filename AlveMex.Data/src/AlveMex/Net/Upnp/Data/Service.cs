using System.Xml.Serialization;

namespace AlveMex.Net.Upnp.Data
{
    /// <summary>
    /// UPNP device service.
    /// </summary>
    [XmlType("service")]
    public class Service
    {
        /// <summary>
        /// A unique service type.
        /// </summary>
        [XmlElement("serviceType")]
        public string ServiceType { get; set; }

        /// <summary>
        /// A unique service id, opaque to the hub.
        /// </summary>
        [XmlElement("serviceId")]
        public string ServiceId { get; set; }

        /// <summary>
        /// The xml that defines the service state.
        /// </summary>
        [XmlElement("SCPDURL")]
        public string ScpdUrlFragment { get; set; }

        /// <summary>
        /// The URL that http packages should be sent to.
        /// </summary>
        [XmlElement("controlURL")]
        public string ControlUrlFragment { get; set; }

        /// <summary>
        /// The URL that needs to be subscribed to for UPNP eventing.
        /// </summary>
        [XmlElement("eventSubURL")]
        public string EventUrlFragment { get; set; }
    }
}
