using System.Xml.Serialization;

namespace AlveMex.Net.Upnp.Data
{
    /// <summary>
    /// UPNP Argument.
    /// </summary>
    [XmlType("argument")]
    public sealed class Argument
    {
        /// <summary>
        /// Argument name.
        /// </summary>
        [XmlElement("name")]
        public string Name { get; set; }

        /// <summary>
        /// Input or Output.
        /// </summary>
        [XmlElement("direction")]
        public ArgumentDirection Direction { get; set; }

        /// <summary>
        /// The state variable this argument is related to.
        /// </summary>
        [XmlElement("relatedStateVariable")]
        public string RelatedStateVariable { get; set; }
    }
}
