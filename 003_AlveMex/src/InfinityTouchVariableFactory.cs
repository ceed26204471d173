using AlveMex.Data;

/// <summary>
/// Builds thermostat variables from a device whose Id holds a parent and an identifier separated by
/// ':'. Most members read a per-identifier Thermostat attribute.
/// </summary>
internal sealed class InfinityTouchVariableFactory : DeviceVariableBuilder
{
    protected override BaseDeviceVariable CreateWasherJobState(Device device)
    {
        string parent;
        string identifier;
        // The Id is split at the first-class ':' separator into parent and identifier; both parts
        // feed the variable below.
        this.SplitName(device.Id, out parent, out identifier, ':');

        return new InfinityTouchVariable
        {
            Parent = parent,
            Category = CarrierCategory.Thermostat,
            Identifier = identifier,
            Attribute = "rh"
        };
    }

    protected override BaseDeviceVariable CreateTemperature(Device device)
    {
        string parent;
        string identifier;
        this.SplitName(device.Id, out parent, out identifier, ':');

        return new InfinityTouchVariable
        {
            Parent = parent,
            Category = CarrierCategory.Thermostat,
            Identifier = identifier,
            Attribute = "rt"
        };
    }

    protected override BaseDeviceVariable CreateOvenJobState(Device device)
    {
        string parent;
        string identifier;
        this.SplitName(device.Id, out parent, out identifier, ':');

        return new InfinityTouchVariable
        {
            Parent = parent,
            Category = CarrierCategory.Thermostat,
            Identifier = identifier,
            Attribute = "htsp"
        };
    }

    protected override BaseDeviceVariable CreateWeather(Device device)
    {
        string parent;
        string identifier;
        this.SplitName(device.Id, out parent, out identifier, ':');

        return new InfinityTouchVariable
        {
            Parent = parent,
            Category = CarrierCategory.Thermostat,
            Identifier = identifier,
            Attribute = "clsp"
        };
    }

    protected override RemappedVariable CreateThermostatMode(Device device)
    {
        string parent;
        string identifier;
        this.SplitName(device.Id, out parent, out identifier, ':');

        // Mode is keyed by the parent, not the identifier, under the Climate category. Every
        // device with the same parent therefore reads and writes one shared mode.
        BaseDeviceVariable inner = new InfinityTouchVariable
        {
            Parent = parent,
            Category = CarrierCategory.Climate,
            Identifier = parent,
            Attribute = "mode"
        };
        RemappedVariable output = new RemappedVariable(inner);
        // Each listed value passes through under the same name. Keep this list in step with
        // CreateSupportedThermostatModes.
        output.AddMapping("Auto", "Auto");
        output.AddMapping("Cool", "Cool");
        output.AddMapping("Heat", "Heat");
        output.AddMapping("FanOnly", "FanOnly");
        output.AddMapping("Off", "Off");

        return output;
    }

    protected override BaseDeviceVariable CreateSupportedThermostatModes(Device device)
    {
        // Fixed list with no device read. It must name exactly the values mapped in
        // CreateThermostatMode, or the app offers modes that cannot be mapped.
        return new LocalVariable { DefaultArray = new [] { "Auto", "Heat", "Cool", "FanOnly", "Off" } };
    }

    protected override RemappedVariable CreateThermostatOperatingState(Device device)
    {
        string parent;
        string identifier;
        this.SplitName(device.Id, out parent, out identifier, ':');

        // Like mode, operating state is read per parent under the Climate category.
        BaseDeviceVariable inner = new InfinityTouchVariable
        {
            Parent = parent,
            Category = CarrierCategory.Climate,
            Identifier = parent,
            Attribute = "modeStatus"
        };
        RemappedVariable output = new RemappedVariable(inner);
        // There is no mapping for "Auto", and "Off" is shown as "Idle".
        output.AddMapping("Cool", "Cooling");
        output.AddMapping("Heat", "Heating");
        output.AddMapping("FanOnly", "FanOnly");
        output.AddMapping("Off", "Idle");

        return output;
    }

    protected override RemappedVariable CreateCurrent(Device device)
    {
        string parent;
        string identifier;
        this.SplitName(device.Id, out parent, out identifier, ':');

        BaseDeviceVariable inner = new InfinityTouchVariable
        {
            Parent = parent,
            Category = CarrierCategory.Thermostat,
            Identifier = identifier,
            Attribute = "fan"
        };
        RemappedVariable output = new RemappedVariable(inner);
        // A fan reading of "off" is shown as "Auto", not as an off state. Keep the four mapped
        // names in step with CreateSupportedThermostatFanModes.
        output.AddMapping("off", "Auto");
        output.AddMapping("low", "Low");
        output.AddMapping("med", "Medium");
        output.AddMapping("high", "High");

        return output;
    }

    protected override BaseDeviceVariable CreateSupportedThermostatFanModes(Device device)
    {
        // Fixed list, fastest first. Every entry matches a mapped name in CreateCurrent.
        return new LocalVariable { DefaultArray = new [] { "High", "Medium", "Low", "Auto" } };
    }

    protected override BaseDeviceVariable CreateThermostatHoldEndTime(Device device)
    {
        string parent;
        string identifier;
        this.SplitName(device.Id, out parent, out identifier, ':');

        // Dotted attribute names address fields nested under a hold entry. The four hold members
        // share this form.
        return new InfinityTouchVariable
        {
            Parent = parent,
            Category = CarrierCategory.Thermostat,
            Identifier = identifier,
            Attribute = "hold.endTime"
        };
    }

    protected override BaseDeviceVariable CreateThermostatHoldActivity(Device device)
    {
        string parent;
        string identifier;
        this.SplitName(device.Id, out parent, out identifier, ':');

        return new InfinityTouchVariable
        {
            Parent = parent,
            Category = CarrierCategory.Thermostat,
            Identifier = identifier,
            Attribute = "hold.activity"
        };
    }

    protected override BaseDeviceVariable CreateSupportedThermostatHoldActivities(Device device)
    {
        string parent;
        string identifier;
        this.SplitName(device.Id, out parent, out identifier, ':');

        return new InfinityTouchVariable
        {
            Parent = parent,
            Category = CarrierCategory.Thermostat,
            Identifier = identifier,
            Attribute = "hold.activities"
        };
    }

    protected override BaseDeviceVariable CreateThermostatHoldState(Device device)
    {
        string parent;
        string identifier;
        this.SplitName(device.Id, out parent, out identifier, ':');

        return new InfinityTouchVariable
        {
            Parent = parent,
            Category = CarrierCategory.Thermostat,
            Identifier = identifier,
            Attribute = "hold.state"
        };
    }
}
