/*
 * Supplies Honeywell TCC bindings for the builder's hooks, each reading one named attribute of the
 * given device's id. Several hooks are backed by attributes unrelated to their names; for example,
 * CreateWeather reads coolingSetpoint. Remapped variables wrap the raw attribute and pair each
 * first AddMapping value with the second. The supported-modes list matches the second values of
 * the systemMode mappings.
 */
using AlveMex.Data;
using System;

internal sealed class ThermostatVariableFactory : DeviceVariableBuilder
{
    #region Honeywell

    /// <summary>
    /// Bound to coolingSetpoint, not to weather data.
    /// </summary>
    protected override BaseDeviceVariable CreateWeather(Device device)
    {
        return new HoneywellTccIntlVariable()
        {
            DeviceId = device.Id,
            Attribute = "coolingSetpoint"
        };
    }

    /// <summary>
    /// Bound to heatingSetpoint.
    /// </summary>
    protected override BaseDeviceVariable CreateOvenJobState(Device device)
    {
        return new HoneywellTccIntlVariable()
        {
            DeviceId = device.Id,
            Attribute = "heatingSetpoint"
        };
    }

    /// <summary>
    /// The dhwState mapping is identity for "Off" and "On"; any other value has no pair here.
    /// </summary>
    protected override RemappedVariable CreateColorTemperature(Device device)
    {
        var dhw = new RemappedVariable(new HoneywellTccIntlVariable()
        {
            DeviceId = device.Id,
            Attribute = "dhwState"
        });
        dhw.AddMapping("Off", "Off");
        dhw.AddMapping("On", "On");

        return dhw;
    }

    protected override BaseDeviceVariable CreateTemperature(Device device)
    {
        return new HoneywellTccIntlVariable()
        {
            DeviceId = device.Id,
            Attribute = "temperature"
        };
    }

    protected override BaseDeviceVariable CreateThermostatHoldActivity(Device device)
    {
        return new HoneywellTccIntlVariable()
        {
            DeviceId = device.Id,
            Attribute = "holdActivity"
        };
    }

    protected override BaseDeviceVariable CreateThermostatHoldEndTime(Device device)
    {
        return new HoneywellTccIntlVariable()
        {
            DeviceId = device.Id,
            Attribute = "holdEndTime"
        };
    }

    /// <summary>
    /// Four pairs; for example, "TemporaryOverride" pairs with "HoldUntil" and "NextActivity" with
    /// "TemporaryHold".
    /// </summary>
    protected override BaseDeviceVariable CreateThermostatHoldState(Device device)
    {
        var hold = new RemappedVariable(new HoneywellTccIntlVariable()
        {
            DeviceId = device.Id,
            Attribute = "holdState"
        });
        hold.AddMapping("FollowSchedule", "NoHold");
        hold.AddMapping("PermanentOverride", "PermanentHold");
        hold.AddMapping("TemporaryOverride", "HoldUntil");
        hold.AddMapping("NextActivity", "TemporaryHold");

        return hold;
    }

    /// <summary>
    /// Only "AutoWithEco" → "Eco" and "HeatingOff" → "Off" change the text; the other four pairs
    /// are identity.
    /// </summary>
    protected override RemappedVariable CreateThermostatMode(Device device)
    {
        var system = new RemappedVariable(new HoneywellTccIntlVariable()
        {
            DeviceId = device.Id,
            Attribute = "systemMode"
        });
        system.AddMapping("Auto", "Auto");
        system.AddMapping("AutoWithEco", "Eco");
        system.AddMapping("Away", "Away");
        system.AddMapping("DayOff", "DayOff");
        system.AddMapping("Custom", "Custom");
        system.AddMapping("HeatingOff", "Off");

        return system;
    }

    /// <summary>
    /// A fixed local list, not read from the device; it must stay in step with the second values in
    /// CreateThermostatMode.
    /// </summary>
    protected override BaseDeviceVariable CreateSupportedThermostatModes(Device device)
    {
        var options = new LocalVariable();
        options.DefaultArray = new string[]
        {
            "Auto",
            "Eco",
            "Away",
            "DayOff",
            "Custom",
            "Off"
        };

        return options;
    }

    #endregion Honeywell
}
