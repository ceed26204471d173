using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Represents a type of variable available for Honeywell Lyric Thermostats.
    /// </summary>
    public class LyricThermostatVariable : BaseDeviceVariable
    {
        /// <summary>
        /// Attribute is saved by enum member name, so renaming a member breaks existing files.
        /// </summary>
        [XmlAttribute]
        public string DeviceID { get; set; }

        [XmlAttribute]
        public LyricThermostatAttribute Attribute { get; set; }
    }
}
