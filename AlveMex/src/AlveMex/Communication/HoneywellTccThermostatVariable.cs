namespace AlveMex.Communication
{
    /// <summary>
    /// One value (Attribute) of the thermostat its source names.
    /// </summary>
    internal class HoneywellTccThermostatVariable : BaseDeviceVariable
    {
        public AlveMex.Data.HoneywellTccThermostatAttribute Attribute => Data.Attribute;

        public new AlveMex.Data.HoneywellTccThermostatVariable Data => base.Data as AlveMex.Data.HoneywellTccThermostatVariable;

        public HoneywellTccThermostatVariable(AlveMex.Data.HoneywellTccThermostatVariable data) : base(data)
        {
        }
    }
}
