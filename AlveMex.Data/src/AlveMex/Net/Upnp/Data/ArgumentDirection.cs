/*
 * Maps each argument direction to the XML text "in" or "out" when serialized.
 */
using System.Xml.Serialization;

namespace AlveMex.Net.Upnp.Data
{
    public enum ArgumentDirection
    {
        [XmlEnum("in")]
        In,

        [XmlEnum("out")]
        Out
    }
}
