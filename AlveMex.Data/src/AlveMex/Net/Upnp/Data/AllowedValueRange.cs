using System.Xml.Serialization;

namespace AlveMex.Net.Upnp.Data
{
    /// <summary>
    /// Indicates minimum, maximum and div steps.
    /// </summary>
    [XmlType("allowedValueRange")]
    public sealed class AllowedValueRange
    {
        /// <summary>
        /// A numeric minmum number as string.
        /// </summary>
        [XmlElement("minimum")]
        public string Minimum { get; set; }

        /// <summary>
        /// A numeric maxmum number as string.
        /// </summary>
        [XmlElement("maximum")]
        public string Maximum { get; set; }

        /// <summary>
        /// A numeric div step as string.
        /// </summary>
        [XmlElement("step")]
        public string Step { get; set; }
    }
}
