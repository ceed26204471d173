using AlveMex.Data;

namespace AlveMex.Communication
{

/// <summary>
/// Builds thermostat variables from a device whose Id holds a parent and an identifier separated by
/// ':'. Most members read a per-identifier Thermostat attribute.
/// </summary>
internal sealed class InfinityTouchVariableGenerator : BaseVariableGenerator
{
    protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device)
    {
        string parent;
        string identifier;
        // The Id is split at the first-class ':' separator into parent and identifier; both parts
        // feed the variable below.
        ParseDeviceInfo(device.Id, out parent, out identifier, ':');

        return new AlveMex.Data.InfinityTouchVariable
        {
            Parent = parent,
            Category = AlveMex.Data.CarrierCategory.zone,
            Identifier = identifier,
            Attribute = "rh"
        };
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device)
    {
        string parent;
        string identifier;
        ParseDeviceInfo(device.Id, out parent, out identifier, ':');

        return new AlveMex.Data.InfinityTouchVariable
        {
            Parent = parent,
            Category = AlveMex.Data.CarrierCategory.zone,
            Identifier = identifier,
            Attribute = "rt"
        };
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device)
    {
        string parent;
        string identifier;
        ParseDeviceInfo(device.Id, out parent, out identifier, ':');

        return new AlveMex.Data.InfinityTouchVariable
        {
            Parent = parent,
            Category = AlveMex.Data.CarrierCategory.zone,
            Identifier = identifier,
            Attribute = "htsp"
        };
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device)
    {
        string parent;
        string identifier;
        ParseDeviceInfo(device.Id, out parent, out identifier, ':');

        return new AlveMex.Data.InfinityTouchVariable
        {
            Parent = parent,
            Category = AlveMex.Data.CarrierCategory.zone,
            Identifier = identifier,
            Attribute = "clsp"
        };
    }

    protected override AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device)
    {
        string parent;
        string identifier;
        ParseDeviceInfo(device.Id, out parent, out identifier, ':');

        // Mode is keyed by the parent, not the identifier, under the Climate category. Every
        // device with the same parent therefore reads and writes one shared mode.
        AlveMex.Data.BaseDeviceVariable inner = new AlveMex.Data.InfinityTouchVariable
        {
            Parent = parent,
            Category = AlveMex.Data.CarrierCategory.system,
            Identifier = parent,
            Attribute = "mode"
        };
        AlveMex.Data.RemappedVariable output = new AlveMex.Data.RemappedVariable(inner);
        // Each listed value passes through under the same name. Keep this list in step with
        // CreateSupportedThermostatModesVariable.
        output.AddMapping("Auto", "Auto");
        output.AddMapping("Cool", "Cool");
        output.AddMapping("Heat", "Heat");
        output.AddMapping("FanOnly", "FanOnly");
        output.AddMapping("Off", "Off");

        return output;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatModesVariable(Device device)
    {
        // Fixed list with no device read. It must name exactly the values mapped in
        // CreateThermostatModeVariable, or the app offers modes that cannot be mapped.
        return new AlveMex.Data.LocalVariable { DefaultArray = new [] { "Auto", "Heat", "Cool", "FanOnly", "Off" } };
    }

    protected override AlveMex.Data.RemappedVariable CreateThermostatOperatingStateVariable(Device device)
    {
        string parent;
        string identifier;
        ParseDeviceInfo(device.Id, out parent, out identifier, ':');

        // Like mode, operating state is read per parent under the Climate category.
        AlveMex.Data.BaseDeviceVariable inner = new AlveMex.Data.InfinityTouchVariable
        {
            Parent = parent,
            Category = AlveMex.Data.CarrierCategory.system,
            Identifier = parent,
            Attribute = "modeStatus"
        };
        AlveMex.Data.RemappedVariable output = new AlveMex.Data.RemappedVariable(inner);
        // There is no mapping for "Auto", and "Off" is shown as "Idle".
        output.AddMapping("Cool", "Cooling");
        output.AddMapping("Heat", "Heating");
        output.AddMapping("FanOnly", "FanOnly");
        output.AddMapping("Off", "Idle");

        return output;
    }

    protected override AlveMex.Data.RemappedVariable CreateThermostatFanModeVariable(Device device)
    {
        string parent;
        string identifier;
        ParseDeviceInfo(device.Id, out parent, out identifier, ':');

        AlveMex.Data.BaseDeviceVariable inner = new AlveMex.Data.InfinityTouchVariable
        {
            Parent = parent,
            Category = AlveMex.Data.CarrierCategory.zone,
            Identifier = identifier,
            Attribute = "fan"
        };
        AlveMex.Data.RemappedVariable output = new AlveMex.Data.RemappedVariable(inner);
        // A fan reading of "off" is shown as "Auto", not as an off state. Keep the four mapped
        // names in step with CreateSupportedThermostatFanModesVariable.
        output.AddMapping("off", "Auto");
        output.AddMapping("low", "Low");
        output.AddMapping("med", "Medium");
        output.AddMapping("high", "High");

        return output;
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatFanModesVariable(Device device)
    {
        // Fixed list, fastest first. Every entry matches a mapped name in CreateThermostatFanModeVariable.
        return new AlveMex.Data.LocalVariable { DefaultArray = new [] { "High", "Medium", "Low", "Auto" } };
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldEndTimeVariable(Device device)
    {
        string parent;
        string identifier;
        ParseDeviceInfo(device.Id, out parent, out identifier, ':');

        // Dotted attribute names address fields nested under a hold entry. The four hold members
        // share this form.
        return new AlveMex.Data.InfinityTouchVariable
        {
            Parent = parent,
            Category = AlveMex.Data.CarrierCategory.zone,
            Identifier = identifier,
            Attribute = "hold.endTime"
        };
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldActivityVariable(Device device)
    {
        string parent;
        string identifier;
        ParseDeviceInfo(device.Id, out parent, out identifier, ':');

        return new AlveMex.Data.InfinityTouchVariable
        {
            Parent = parent,
            Category = AlveMex.Data.CarrierCategory.zone,
            Identifier = identifier,
            Attribute = "hold.activity"
        };
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatHoldActivitiesVariable(Device device)
    {
        string parent;
        string identifier;
        ParseDeviceInfo(device.Id, out parent, out identifier, ':');

        return new AlveMex.Data.InfinityTouchVariable
        {
            Parent = parent,
            Category = AlveMex.Data.CarrierCategory.zone,
            Identifier = identifier,
            Attribute = "hold.activities"
        };
    }

    protected override AlveMex.Data.BaseDeviceVariable CreateThermostatHoldStateVariable(Device device)
    {
        string parent;
        string identifier;
        ParseDeviceInfo(device.Id, out parent, out identifier, ':');

        return new AlveMex.Data.InfinityTouchVariable
        {
            Parent = parent,
            Category = AlveMex.Data.CarrierCategory.zone,
            Identifier = identifier,
            Attribute = "hold.state"
        };
    }
}
}
