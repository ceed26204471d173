using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Selects a value of one thermostat, or of one of its remote sensors, by path.
    /// </summary>
    public class EcobeeThermostatVariable : BaseDeviceVariable
    {
        #region data properties
        [XmlAttribute]
        public string ThermostatID { get; set; }

        [XmlAttribute]
        public string RemoteSensorID { get; set; }

        [XmlAttribute]
        public string Path { get; set; }
        #endregion
    }
}
