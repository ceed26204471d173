using System;
using AlveMex.Data;

internal sealed class KasaVariableFactory : DeviceVariableBuilder
{
    public KasaVariableFactory()
    {
    }
    private BaseDeviceVariable CreateVariable(Device device, String attribute)
    {
        // Stays -1 when the id has no child suffix or its suffix is not numeric.
        var childIndex = -1;

        var identifier = device.Id;
        // An id ending in ":NN", e.g. "ABC:02", is split into identifier "ABC" and child index 2.
        if (device.Id.Length > 3 && device.Id[device.Id.Length - 3] == ':')
        {
            identifier = device.Id.Substring(0, device.Id.Length - 3);
            Int32.TryParse(device.Id.Substring(device.Id.Length - 2, 2), out childIndex);
        }

        return new KasaVariable
        {
            Identifier = identifier,
            ChildIndex = childIndex,
            Category = KasaCategory.None,
            Attribute = attribute
        };
    }
    /// <summary>
    /// Machine state is read from the brightness attribute.
    /// </summary>
    protected override BaseDeviceVariable CreateMachineState(Device device) => CreateVariable(device, "brightness");
    protected override BaseDeviceVariable CreateColorTemperature(Device device) => CreateVariable(device, "color_temp");
    protected override BaseDeviceVariable CreateColor(Device device) => CreateVariable(device, "color");
    protected override RemappedVariable CreatePowerState(Device device)
    {
        // Raw "0" and "1" from on_off are shown as Off and On.
        var variable = new RemappedVariable(CreateVariable(device, "on_off"));
        variable.AddMapping("0", "Off");
        variable.AddMapping("1", "On");
        return variable;
    }
}
