/*
 * Caches a plug's switch state and power, voltage and current readings as strings, filled from
 * incoming JSON by ProcessJson and, for the switch alone, by UpdateValue. Refresh copies these
 * cached strings into the items whose key matches. Outgoing commands go through BuildJson, which
 * handles only the switch.
 */
using System;
using System.Collections.Generic;

using AlveMex.Data;

using Newtonsoft.Json.Linq;

sealed class SmartPlug : UpnpEntity
{
    /// <summary>
    /// Stays null until a JSON message or an update sets it; the three readings below are written
    /// only by ProcessJson.
    /// </summary>
    string switchState;
    string power;
    string voltage;
    string current;

    public SmartPlug(string name, string type, DeviceContext context) : base(name, type, context)
    {
    }

    public override bool IsSupported() => true;

    internal override IEnumerable<Device> GetDevices()
    {
        yield break;
    }

    /// <summary>
    /// Wraps a switch value as {"switch": value}, ignoring id and index; any other property throws
    /// NotSupportedException.
    /// </summary>
    internal override JObject BuildJson(string id, int index, string property, string value)
    {
        switch (property)
        {
            case "switch":
                return new JObject() { ["switch"] = value };
        }

        throw new NotSupportedException();
    }

    /// <summary>
    /// Keys missing from a message leave the earlier cached value in place.
    /// </summary>
    internal override void ProcessJson(JObject json)
    {
        base.ProcessJson(json);

        if (json.TryGetValue("switch", out var switchToken))
            switchState = (string)switchToken;

        if (json.TryGetValue("voltage", out var voltageToken))
            voltage = JsonPathHelper.FormatValue(voltageToken);

        if (json.TryGetValue("current", out var currentToken))
            current = JsonPathHelper.FormatValue(currentToken);

        if (json.TryGetValue("power", out var powerToken))
            power = JsonPathHelper.FormatValue(powerToken);
    }

    internal override void UpdateValue(string id, int index, string property, string value)
    {
        base.UpdateValue(id, index, property, value);

        switch (property)
        {
            case "switch":
                switchState = value;
                break;
        }
    }

    internal override void Refresh()
    {
        base.Refresh();

        foreach (DeviceProperty2 item in GetItems())
        {
            switch (item.GetKey())
            {
                case "switch":
                    item.SetValue(switchState);
                    break;
                case "power":
                    item.SetValue(power);
                    break;
                case "voltage":
                    item.SetValue(voltage);
                    break;
                case "current":
                    item.SetValue(current);
                    break;
            }
        }
    }
}
