/*
 * Variable pairing a DeviceID with one HoneywellTccAttribute value, both kept as XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class HoneywellTccVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public string DeviceID { get; set; }

        [XmlAttribute]
        public HoneywellTccAttribute Attribute { get; set; }
    }
}
