using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Variables for the bulbs and groups of a WeMo Link: on/off (capability 10006, "0"/"1") and
    /// brightness (10008, 0 to 255, shown as 0 to 100).
    /// </summary>
    internal class WeMoLinkVariableGenerator : BaseVariableGenerator
    {
        private AlveMex.Data.WeMoLinkVariable CreateVariable(Device device, AlveMex.Data.WeMoLinkAttribute attribute)
        {
            return new AlveMex.Data.WeMoLinkVariable
            {
                Identifier = device.Id,
                Category = device is DeviceGroup ? AlveMex.Data.WeMoLinkCategory.group : AlveMex.Data.WeMoLinkCategory.device,
                Attribute = attribute
            };
        }

        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, AlveMex.Data.WeMoLinkAttribute.power));
            variable.AddMapping("0", "Off");
            variable.AddMapping("1", "On");
            return variable;
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device)
        {
            return new AlveMex.Data.ScaledVariable(CreateVariable(device, AlveMex.Data.WeMoLinkAttribute.brightness))
            {
                InputLow = 0,
                InputHigh = 255,
                OutputLow = 0,
                OutputHigh = 100
            };
        }
    }
}
