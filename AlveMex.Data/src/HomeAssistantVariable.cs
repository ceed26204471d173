/*
 * Variable naming a Home Assistant entity, a remote device and an attribute, all as free-text XML
 * attributes.
 */
using System;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class HomeAssistantVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public string EntityId { get; set; }

        [XmlAttribute]
        public string RemoteDevice { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }
    }
}
