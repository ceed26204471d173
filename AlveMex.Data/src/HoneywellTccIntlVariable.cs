/*
 * Variable pairing a device id with a free-text attribute name, both stored as XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class HoneywellTccIntlVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public string DeviceId { get; set; }

        [XmlAttribute]
        public string Attribute { get; set; }
    }
}
