/*
 * A CarrierClient subtype whose constant overrides supply the Description, the Logo and the
 * display name that new instances start with.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class EvolutionConnexClient : CarrierClient
    {
        [XmlIgnore]
        public override string DefaultDisplayName { get { return "Bryant"; } }
        [XmlIgnore]
        public override string Description { get { return "Bryant Evolution Connex"; } }
        [XmlIgnore]
        public override string Logo { get { return "bryant.png"; } }
    }
}
