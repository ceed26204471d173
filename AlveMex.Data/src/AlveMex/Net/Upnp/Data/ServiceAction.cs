using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Net.Upnp.Data
{
    /// <summary>
    /// Service actions.
    /// </summary>
    [XmlType("action")]
    public sealed class ServiceAction
    {
        /// <summary>
        /// The action name.
        /// </summary>
        [XmlElement("name")]
        public string Name { get; set; }

        /// <summary>
        /// A list of arguments for this action.
        /// </summary>
        [XmlArray("argumentList")]
        public List<Argument> Arguments { get; set; }
    }
}
