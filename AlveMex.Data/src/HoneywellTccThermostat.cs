/*
 * Thermostat source identified by a single DeviceID saved as an XML attribute; its description and
 * logo are fixed and excluded from XML.
 */
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class HoneywellTccThermostat : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "Honeywell TCC Thermostat";

        [XmlIgnore]
        public override string Logo => "honeywell.png";

        [XmlAttribute]
        public string DeviceID { get; set; }
    }
}
