using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a Nest learning thermostat.
    /// </summary>
    public class NestThermostat : BaseDeviceSource
    {
        [XmlIgnore]
        public override string Description => "Nest Learning Thermostat";
        [XmlIgnore]
        public override string Logo => "nest.png";
        /// <summary>
        /// These are auto-properties, so edits raise no change notification. Password has no
        /// password box and is saved as plain text.
        /// </summary>
        [XmlAttribute]
        public string UserName { get; set; }
        [XmlAttribute]
        public string Password { get; set; }
        [XmlAttribute]
        public string SerialNumber { get; set; }
        [XmlAttribute]
        public string Structure { get; set; }
        /// <summary>
        /// TemperatureScale has no default and is null when the attribute is missing, unlike
        /// InsteonHub's "F".
        /// </summary>
        [XmlAttribute]
        public string TemperatureScale { get; set; }
    }

    /// <summary>
    /// Represents a type of variable available for Nest learning thermostats.
    /// </summary>
    public class NestThermostatVariable : BaseDeviceVariable
    {
        [XmlAttribute]
        public NestThermostatAttribute Attribute { get; set; }
    }
}
