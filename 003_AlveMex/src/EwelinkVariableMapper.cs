using System;
using AlveMex.Data;

internal sealed class EwelinkVariableMapper : DeviceVariableBuilder
{
    private BaseDeviceVariable CreateEwelinkVariable(Device device, string attribute)
    {
        var variable = new EwelinkVariable
        {
            Category = EwelinkCategory.None,
            Attribute = attribute
        };
        // The device id is split on commas as id, key, model number and optional channel; for
        // example "a1,k9,15,2" gives Id "a1", Key "k9", Uiid 15 and Channel 2.
        var deviceParts = device.Id.Split(',');
        // With fewer than three parts, Id, Key, Uiid and Channel all stay unset and only the
        // attribute is filled.
        if (deviceParts.Length >= 3)
        {
            variable.Id = deviceParts[0];
            variable.Key = deviceParts[1];
            // A model number that does not parse as an integer leaves Uiid unset while Id and Key
            // are still kept.
            if (int.TryParse(deviceParts[2], out int uiid))
            {
                variable.Uiid = uiid;
            }
            // The channel is read only when there are exactly four parts, so an id with five or
            // more parts gets no channel.
            if (deviceParts.Length == 4 && int.TryParse(deviceParts[3], out int channel))
            {
                variable.Channel = channel;
            }
        }
        return variable;
    }

    protected override BaseDeviceVariable CreateNamedVariable(Device device, string productName, string propertyName)
    {
        // The product name is ignored; only the property name picks the attribute.
        return CreateEwelinkVariable(device, propertyName);
    }

    protected override BaseDeviceVariable CreateBattery(Device device)
    {
        return CreateEwelinkVariable(device, "battery");
    }

    protected override BaseDeviceVariable CreateMachineState(Device device)
    {
        return CreateEwelinkVariable(device, "level");
    }

    protected override BaseDeviceVariable CreateColorTemperature(Device device)
    {
        return CreateEwelinkVariable(device, "colorTemp");
    }

    protected override BaseDeviceVariable CreateColor(Device device)
    {
        return CreateEwelinkVariable(device, "color");
    }

    protected override RemappedVariable CreateColorSwitch(Device device)
    {
        var variable = new RemappedVariable(CreateEwelinkVariable(device, "switch"));
        variable.AddMapping("off", "Off");
        variable.AddMapping("on", "On");
        return variable;
    }

    protected override RemappedVariable CreateMotion(Device device)
    {
        var variable = new RemappedVariable(CreateEwelinkVariable(device, "motion"));
        variable.AddMapping("off", "Inactive");
        variable.AddMapping("on", "Active");
        return variable;
    }

    protected override RemappedVariable CreateSensor(Device device)
    {
        var variable = new RemappedVariable(CreateEwelinkVariable(device, "contact"));
        variable.AddMapping("off", "Closed");
        variable.AddMapping("on", "Open");
        return variable;
    }

    protected override BaseDeviceVariable CreateNamedAttribute(Device device, string name)
    {
        // This comparison is case-sensitive, and every name other than "Contact" yields null, so
        // callers must handle a missing variable.
        if (name == "Contact")
        {
            return CreateEwelinkVariable(device, "lastContact");
        }
        else
        {
            return null;
        }
    }

    protected override BaseDeviceVariable CreateCurrent(Device device)
    {
        return CreateEwelinkVariable(device, "current");
    }

    protected override BaseDeviceVariable CreateSound(Device device)
    {
        // The sound slot carries the voltage reading.
        return CreateEwelinkVariable(device, "voltage");
    }

    protected override BaseDeviceVariable CreateDryerJobState(Device device)
    {
        // The dryer job state slot carries the power reading.
        return CreateEwelinkVariable(device, "power");
    }

    protected override RemappedVariable CreateFanSpeed(Device device)
    {
        var variable = new RemappedVariable(CreateEwelinkVariable(device, "fanSpeed"));
        // These keys are capitalised, unlike the lowercase on and off keys in the other mappings.
        variable.AddMapping("Off", "Off");
        variable.AddMapping("Low", "Low");
        variable.AddMapping("Medium", "Medium");
        variable.AddMapping("High", "High");
        return variable;
    }

    protected override BaseDeviceVariable CreateTemperature(Device device)
    {
        return CreateEwelinkVariable(device, "temperature");
    }

    protected override BaseDeviceVariable CreateWasherJobState(Device device)
    {
        // The washer job state slot carries the humidity reading.
        return CreateEwelinkVariable(device, "humidity");
    }

    protected override RemappedVariable CreateWindowShade(Device device)
    {
        var variable = new RemappedVariable(CreateEwelinkVariable(device, "switch"));
        variable.AddMapping("off", "Closed");
        variable.AddMapping("on", "Open");
        variable.AddMapping("pause", "Stop");
        variable.AddMapping("pause", "Pause");
        return variable;
    }
}
