/*
 * Keeps the KNX connection settings: a ConnectMethod, a gateway endpoint, a multicast endpoint and
 * a Timeout.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a KNX device.
    /// </summary>
    public class KnxClient : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "KNX";
        [XmlIgnore]
        public override string Logo => "knx.png";
        [XmlAttribute]
        public KnxConnectMethod ConnectMethod { get; set; }
        [XmlAttribute]
        public string GatewayAddress { get; set; }
        /// <summary>
        /// The port, multicast address and timeout defaults still hold after loading any file that
        /// omits those attributes.
        /// </summary>
        [XmlAttribute]
        public int GatewayPort { get; set; } = 3671;
        [XmlAttribute]
        public string MulticastAddress { get; set; } = "224.0.23.12";
        [XmlAttribute]
        public int MulticastPort { get; set; } = 3671;
        [XmlAttribute]
        public int Timeout { get; set; } = 3000;
    }
}
