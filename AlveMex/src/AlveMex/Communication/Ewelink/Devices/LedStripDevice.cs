/*
 * Maps a light strip's three attributes, color, level and switch, between outgoing change
 * parameters, loaded JSON state and the bound variables. GetChangeRequestParams builds a request
 * body for one attribute. LoadState and OnSuccessfulChangeRequest both refresh the three cached
 * fields. UpdateVariables then pushes those fields to each variable by its attribute name, so the
 * cache is the single source for what the variables show.
 */
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using Newtonsoft.Json.Linq;
using System;

namespace AlveMex.Communication
{
/// <summary>
/// Light state. Commands become JSON messages, and replies and applied values update cached
/// brightness, switch state and hex color, which UpdateVariables copies into the properties.
/// </summary>
internal sealed class LedStripDevice : EwelinkDevice
{
    private int brightness;
    private string switchState;
    private string color;

    public LedStripDevice(string deviceId, string deviceKey, EwelinkUiid uiid) : base(deviceId, deviceKey, uiid)
    {
    }

    internal override System.Collections.Generic.IEnumerable<Data.Device> CreateDeviceObjects()
    {
        // Yields exactly one device object, marked as switch, level and color control, with the
        // light switch type.
        var builder = new DeviceBuilder(CreateDeviceObjectId());
        builder.Name = Name;
        builder.IsSwitch = true;
        builder.IsSwitchLevel = true;
        builder.IsColorControl = true;
        builder.SwitchType = SwitchType.Light;
        yield return builder.Build();
    }

    internal override JObject GetChangeRequestParams(string deviceId, int channel, string attribute, string value)
    {
        switch (attribute)
        {
            case "color":
                int red, green, blue;
                // The hex value is split into three channel integers, sent as colorR, colorG and
                // colorB together with mode 1 and light_type 1.
                ColorConverter.HexToRgb(value, out red, out green, out blue);
                return new JObject
                {
                    ["mode"] = 1,
                    ["colorR"] = red,
                    ["colorG"] = green,
                    ["colorB"] = blue,
                    ["light_type"] = 1
                };
            case "level":
                return new JObject
                {
                    ["mode"] = 1,
                    ["bright"] = int.Parse(value)
                };
            case "switch":
                return new JObject
                {
                    ["switch"] = value
                };
            default:
                // Unknown attributes throw here, whereas OnSuccessfulChangeRequest and UpdateVariables ignore them.
                throw new NotSupportedException();
        }
    }

    internal override void LoadState(JObject json)
    {
        // Base state loads first; each field below changes only when its key is present, so
        // missing keys keep earlier values.
        base.LoadState(json);

        JToken brightToken;
        if (json.TryGetValue("bright", out brightToken))
        {
            brightness = (int)brightToken;
        }

        JToken switchToken;
        if (json.TryGetValue("switch", out switchToken))
        {
            switchState = (string)switchToken;
        }

        JToken redToken, greenToken, blueToken;
        // The && chain short-circuits, so color changes only when all three channel keys exist; a
        // partial set leaves the previous hex color.
        if (json.TryGetValue("colorR", out redToken) && json.TryGetValue("colorG", out greenToken) && json.TryGetValue("colorB", out blueToken))
        {
            color = ColorConverter.RGBToHex((int)redToken, (int)greenToken, (int)blueToken);
        }
    }

    internal override void OnSuccessfulChangeRequest(string deviceId, int channel, string attribute, string value)
    {
        // Only called after a change succeeded, so the cache takes the requested value without
        // waiting for fresh device state.
        base.OnSuccessfulChangeRequest(deviceId, channel, attribute, value);
        switch (attribute)
        {
            case "color":
                color = value;
                break;
            case "level":
                // Parsed again here, so the cache stores the same integer that was sent.
                brightness = int.Parse(value);
                break;
            case "switch":
                switchState = value;
                break;
        }
    }

    internal override void UpdateVariables()
    {
        base.UpdateVariables();
        foreach (EwelinkVariable property in Variables)
        {
            switch (property.Attribute)
            {
                case "color":
                    property.SetVariable(color);
                    break;
                case "level":
                    // brightness is 0 until first set, while color and switchState stay null until
                    // loaded or changed, so SetVariable can receive null.
                    property.SetVariable(brightness.ToString());
                    break;
                case "switch":
                    property.SetVariable(switchState);
                    break;
            }
        }
    }
}
}
