/*
 * Variable bound to one device connector, saving its connector type, connector address and an IR
 * code as XML attributes.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class GCVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public GCConnectorType ConnectorType { get; set; }

        [XmlAttribute]
        public string ConnectorAddress { get; set; }

        [XmlAttribute]
        public string IRCode { get; set; }
    }
}
