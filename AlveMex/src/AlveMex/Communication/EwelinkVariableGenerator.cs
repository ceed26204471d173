/*
 * Builds the variables for one device from the comma-separated parts of its Id, overriding the
 * factory methods of BaseVariableGenerator. Each factory method passes a fixed attribute name to
 * one shared helper. Switch, motion, contact, fan speed and window shade variables are then
 * wrapped in a RemappedVariable, with value pairs added by AddMapping.
 */
using System;
using AlveMex.Data;

namespace AlveMex.Communication
{
internal sealed class EwelinkVariableGenerator : BaseVariableGenerator
{
    /// <summary>
    /// Reads Device.Id as "id,key,uiid[,channel]". For example, "abc,k1,15,2" gives Id "abc", Key
    /// "k1", Uiid 15 and Channel 2. An Id with fewer than three parts sets only Category and
    /// Attribute.
    /// </summary>
    private AlveMex.Data.BaseDeviceVariable CreateEwelinkVariable(Device device, string attribute)
    {
        var variable = new AlveMex.Data.EwelinkVariable
        {
            Category = EwelinkCategory.None,
            Attribute = attribute
        };
        var deviceParts = device.Id.Split(',');
        if (deviceParts.Length >= 3)
        {
            variable.Id = deviceParts[0];
            variable.Key = deviceParts[1];
            // If the third part is not an integer, Uiid is not set, but Id and Key are still kept.
            if (int.TryParse(deviceParts[2], out int uiid))
            {
                variable.Uiid = uiid;
            }
            // Channel is read only when there are exactly four parts. With five or more parts,
            // Channel is not set, and a non-numeric fourth part is also skipped.
            if (deviceParts.Length == 4 && int.TryParse(deviceParts[3], out int channel))
            {
                variable.Channel = channel;
            }
        }
        return variable;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateCustomAttributeVariable(Device device, string productName, string propertyName)
    {
        return CreateEwelinkVariable(device, propertyName);
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateBatteryVariable(Device device)
    {
        return CreateEwelinkVariable(device, "battery");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device)
    {
        return CreateEwelinkVariable(device, "level");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateColorTemperatureVariable(Device device)
    {
        return CreateEwelinkVariable(device, "colorTemp");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateColorVariable(Device device)
    {
        return CreateEwelinkVariable(device, "color");
    }

    protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
    {
        // Each AddMapping call pairs a lowercase value with a capitalised state name.
        var variable = new AlveMex.Data.RemappedVariable(CreateEwelinkVariable(device, "switch"));
        variable.AddMapping("off", "Off");
        variable.AddMapping("on", "On");
        return variable;
    }

    protected override AlveMex.Data.RemappedVariable CreateMotionVariable(Device device)
    {
        var variable = new AlveMex.Data.RemappedVariable(CreateEwelinkVariable(device, "motion"));
        variable.AddMapping("off", "Inactive");
        variable.AddMapping("on", "Active");
        return variable;
    }

    protected override AlveMex.Data.RemappedVariable CreateContactVariable(Device device)
    {
        var variable = new AlveMex.Data.RemappedVariable(CreateEwelinkVariable(device, "contact"));
        variable.AddMapping("off", "Closed");
        variable.AddMapping("on", "Open");
        return variable;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateLastChangedVariable(Device device, string name)
    {
        // The comparison is ordinal and case-sensitive, so only the exact name "Contact" gets the
        // "lastContact" attribute. Any other name returns null, and callers must handle that.
        if (name == "Contact")
        {
            return CreateEwelinkVariable(device, "lastContact");
        }
        else
        {
            return null;
        }
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateCurrentVariable(Device device)
    {
        return CreateEwelinkVariable(device, "current");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateVoltageVariable(Device device)
    {
        return CreateEwelinkVariable(device, "voltage");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreatePowerVariable(Device device)
    {
        return CreateEwelinkVariable(device, "power");
    }

    protected override AlveMex.Data.RemappedVariable CreateFanSpeedVariable(Device device)
    {
        // Both sides of each pair use the same capitalised text.
        var variable = new AlveMex.Data.RemappedVariable(CreateEwelinkVariable(device, "fanSpeed"));
        variable.AddMapping("Off", "Off");
        variable.AddMapping("Low", "Low");
        variable.AddMapping("Medium", "Medium");
        variable.AddMapping("High", "High");
        return variable;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device)
    {
        return CreateEwelinkVariable(device, "temperature");
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device)
    {
        return CreateEwelinkVariable(device, "humidity");
    }

    protected override AlveMex.Data.RemappedVariable CreateWindowShadeVariable(Device device)
    {
        // Reads the same "switch" attribute as CreateSwitchVariable, but pairs "off" and "on" with
        // Closed and Open.
        var variable = new AlveMex.Data.RemappedVariable(CreateEwelinkVariable(device, "switch"));
        variable.AddMapping("off", "Closed");
        variable.AddMapping("on", "Open");
        // "pause" is paired twice, first with "Stop" and then with "Pause".
        variable.AddMapping("pause", "Stop");
        variable.AddMapping("pause", "Pause");
        return variable;
    }
}
}
