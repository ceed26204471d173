namespace AlveMex.Communication
{
    /// <summary>
    /// One value (Attribute) of the thermostat DeviceID names.
    /// </summary>
    internal class LyricThermostatVariable : BaseDeviceVariable
    {
        public string DeviceID => Data.DeviceID;
        public AlveMex.Data.LyricThermostatAttribute Attribute => Data.Attribute;

        public new AlveMex.Data.LyricThermostatVariable Data => base.Data as AlveMex.Data.LyricThermostatVariable;

        public LyricThermostatVariable(AlveMex.Data.LyricThermostatVariable data) : base(data)
        {
        }
    }
}
