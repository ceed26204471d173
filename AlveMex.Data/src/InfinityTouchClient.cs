/*
 * A CarrierClient subtype whose constant overrides supply the Description, the Logo and the
 * display name that new instances start with.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class InfinityTouchClient : CarrierClient
    {
        [XmlIgnore]
        public override string DefaultDisplayName { get { return "Carrier"; } }
        [XmlIgnore]
        public override string Description { get { return "Carrier Infinity Touch"; } }
        [XmlIgnore]
        public override string Logo { get { return "carrier.png"; } }
    }
}
