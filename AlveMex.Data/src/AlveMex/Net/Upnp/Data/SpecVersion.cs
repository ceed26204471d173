using System.Xml.Serialization;

namespace AlveMex.Net.Upnp.Data
{
    /// <summary>
    /// Specifies the current version of the service.
    /// </summary>
    [XmlType("specVersion")]
    public sealed class SpecVersion
    {
        /// <summary>
        /// The spec major version.
        /// </summary>
        [XmlElement("major")]
        public int Major { get; set; }

        /// <summary>
        /// The spec minor version.
        /// </summary>
        [XmlElement("minor")]
        public int Minor { get; set; }
    }
}
