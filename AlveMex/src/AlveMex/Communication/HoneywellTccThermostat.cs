using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    /// <summary>
    /// One thermostat (DeviceID) of a Total Connect Comfort account; its variables name only the
    /// value. The account's user id is kept in the device settings.
    /// </summary>
    internal class HoneywellTccThermostat : HoneywellTccClient
    {
        public new AlveMex.Data.HoneywellTccThermostat Data => ((BaseDeviceSource)this).Data as AlveMex.Data.HoneywellTccThermostat;

        public HoneywellTccThermostat(AlveMex.Data.HoneywellTccThermostat data) : base(data, new DefaultVariableGenerator())
        {
        }

        public override bool CanSyncDeviceObjects => false;

        protected override string UserId
        {
            get { return GetSetting(nameof(UserId)); }
            set { SetSetting(nameof(UserId), value); }
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new HoneywellTccThermostatVariable(data as AlveMex.Data.HoneywellTccThermostatVariable);
        }

        protected override void UpdateVariables()
        {
            foreach (var variable in Variables.OfType<HoneywellTccThermostatVariable>())
                SetValue(variable, Data.DeviceID, variable.Attribute.ToString());
        }

        protected override Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            return SendValue(Data.DeviceID, ((HoneywellTccThermostatVariable)variable).Attribute.ToString(), value, cancellationToken);
        }
    }
}
