using System.Xml.Serialization;

namespace AlveMex.Data
{
    /// <summary>
    /// Cloud thermostat account; its variables name the thermostat and sensor they read.
    /// </summary>
    public class EcobeeThermostat : BaseDeviceSource
    {
        #region data properties
        [XmlIgnore]
        public override string Description { get { return "ecobee Thermostat"; } }

        [XmlIgnore]
        public override string Logo { get { return "ecobee.png"; } }
        #endregion
    }
}
