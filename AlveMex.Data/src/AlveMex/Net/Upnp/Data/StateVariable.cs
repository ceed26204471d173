using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Net.Upnp.Data
{
    /// <summary>
    /// UPNP service state variable.
    /// </summary>
    [XmlType("stateVariable")]
    public sealed class StateVariable
    {
        /// <summary>
        /// Name of state variable.
        /// </summary>
        [XmlElement("name")]
        public string Name { get; set; }

        /// <summary>
        /// Data type.
        /// </summary>
        [XmlElement("dataType")]
        public string DataType { get; set; }

        /// <summary>
        /// Whether events are sent on changed value.
        /// </summary>
        [XmlAttribute("sendEvents")]
        public string SendEvents { get; set; }

        /// <summary>
        /// Whether changes are multicast.
        /// </summary>
        [XmlAttribute("multicast")]
        public string Multicast { get; set; }

        /// <summary>
        /// The default value as a string.
        /// </summary>
        [XmlElement("defaultValue")]
        public string DefaultValue { get; set; }

        /// <summary>
        /// A list of allowed values.
        /// </summary>
        [XmlArray("allowedValueList")]
        [XmlArrayItem("allowedValue")]
        public List<string> AllowedValues { get; set; }

        /// <summary>
        /// Ranges of allowed values.
        /// </summary>
        [XmlElement("allowedValueRange")]
        public AllowedValueRange AllowedValueRange { get; set; }
    }
}
