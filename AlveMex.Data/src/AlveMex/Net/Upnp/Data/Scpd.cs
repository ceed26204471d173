using System.Collections.Generic;
using System.Xml.Serialization;

namespace AlveMex.Net.Upnp.Data
{
    /// <summary>
    /// SCPD gateway definition.
    /// </summary>
    [XmlType("scpd")]
    public sealed class Scpd
    {
        /// <summary>
        /// The version of the SCPD spec.
        /// </summary>
        [XmlElement("specVersion")]
        public SpecVersion Version { get; set; }

        /// <summary>
        /// A list of actions.
        /// </summary>
        [XmlArray("actionList")]
        public List<ServiceAction> Actions { get; set; }

        /// <summary>
        /// A list of state variables.
        /// </summary>
        [XmlArray("serviceStateTable")]
        public List<StateVariable> StateVariables { get; set; }
    }
}
