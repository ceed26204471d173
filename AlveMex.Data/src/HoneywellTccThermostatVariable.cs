/*
 * Variable that selects one HoneywellTccThermostatAttribute, stored as an XML attribute.
 */
using System;
using System.Xml.Serialization;

namespace AlveMex.Data
{
    public class HoneywellTccThermostatVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public HoneywellTccThermostatAttribute Attribute { get; set; }
    }
}
