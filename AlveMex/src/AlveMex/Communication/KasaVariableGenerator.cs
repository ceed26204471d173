using System;
using AlveMex.Data;

namespace AlveMex.Communication
{
internal sealed class KasaVariableGenerator : BaseVariableGenerator
{
    public KasaVariableGenerator()
    {
    }
    private AlveMex.Data.BaseDeviceVariable CreateVariable(Device device, string attribute)
    {
        // Stays -1 when the id has no child suffix or its suffix is not numeric.
        var childIndex = -1;

        var identifier = device.Id;
        // An id ending in ":NN", e.g. "ABC:02", is split into identifier "ABC" and child index 2.
        if (device.Id.Length > 3 && device.Id[device.Id.Length - 3] == ':' && int.TryParse(device.Id.Substring(device.Id.Length - 2, 2), out var index))
        {
            identifier = device.Id.Substring(0, device.Id.Length - 3);
            childIndex = index;
        }

        return new AlveMex.Data.KasaVariable
        {
            Identifier = identifier,
            ChildIndex = childIndex,
            Category = AlveMex.Data.KasaCategory.device,
            Attribute = attribute
        };
    }
    /// <summary>
    /// Level is read from the brightness attribute.
    /// </summary>
    protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device) => CreateVariable(device, "brightness");
    protected override AlveMex.Data.BaseDeviceVariable CreateColorTemperatureVariable(Device device) => CreateVariable(device, "color_temp");
    protected override AlveMex.Data.BaseDeviceVariable CreateColorVariable(Device device) => CreateVariable(device, "color");
    protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
    {
        // Raw "0" and "1" from on_off are shown as Off and On.
        var variable = new AlveMex.Data.RemappedVariable(CreateVariable(device, "on_off"));
        variable.AddMapping("0", "Off");
        variable.AddMapping("1", "On");
        return variable;
    }
}
}
