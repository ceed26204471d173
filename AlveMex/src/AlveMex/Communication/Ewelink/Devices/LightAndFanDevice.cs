/*
 * Models a combined light and fan as two device objects: channel 0 is the light and channel 1 is
 * the fan. GetChangeRequestParams turns a requested property change into the JSON parameters the
 * device expects, and throws on anything it cannot map. LoadState merges reported JSON into five
 * cached fields, and OnSuccessfulChangeRequest applies the same changes to those fields locally.
 * UpdateVariables then copies the cached fields into the matching variables, so it shows only what
 * one of the other two methods has stored before it runs.
 */
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using System;
using System.Collections.Generic;
using AlveMex.Data;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
internal sealed class LightAndFanDevice : EwelinkDevice
{
    /// <summary>
    /// Last known light brightness, set from lightbright or from a successful level change; 0 until
    /// one of those arrives.
    /// </summary>
    private int brightness;
    /// <summary>
    /// Holds "on" or "off", derived from lightswitch: 1 means "on" and any other integer means
    /// "off".
    /// </summary>
    private string switchValue;
    private string color;
    /// <summary>
    /// Fan switch string, stored exactly as received in switch with no normalization;
    /// UpdateVariables compares it against "on".
    /// </summary>
    private string fanSwitchValue;
    /// <summary>
    /// Fan speed: 1 is reported as Low and 2 as High; any other value, including the initial 0,
    /// produces no fanSpeed update.
    /// </summary>
    private int powerLevel;

    public LightAndFanDevice(string deviceId, string deviceKey, EwelinkUiid uiid)
        : base(deviceId, deviceKey, uiid)
    {
    }

    internal override IEnumerable<Data.Device> CreateDeviceObjects()
    {
        // Controller 0 is the light, controller 1 the fan.
        var light = new DeviceBuilder(CreateDeviceObjectId(0));
        light.Name = Name;
        light.IsSwitch = true;
        light.IsSwitchLevel = true;
        light.IsColorControl = true;
        light.SwitchType = SwitchType.Light;
        yield return light.Build();
        var fan = new DeviceBuilder(CreateDeviceObjectId(1));
        fan.Name = Name + " Fan";
        fan.IsSwitch = true;
        fan.IsFanSpeed = true;
        fan.SwitchType = SwitchType.Switch;
        yield return fan.Build();
    }

    internal override JObject GetChangeRequestParams(string eventName, int h, string property, string value)
    {
        // h is the channel index matching the object ids built in CreateDeviceObjects; any value
        // other than 0 or 1 throws NotSupportedException.
        switch (h)
        {
            case 0: // Lighting
            {
                switch (property)
                {
                    case "color":
                    {
                        int lightR, lightG, lightB;
                        // The hex color is split into its components, which are sent together with
                        // lightmode 2.
                        ColorConverter.HexToRgb(value, out lightR, out lightG, out lightB);
                        return new JObject
                        {
                            { "lightmode", 2 },
                            { "lightRcolor", lightR },
                            { "lightGcolor", lightG },
                            { "lightBcolor", lightB },
                        };
                    }
                    case "level":
                        return new JObject
                        {
                            { "lightbright", int.Parse(value) },
                        };
                    case "switch":
                        return new JObject
                        {
                            { "lightswitch", value == "on" ? 1 : 0 },
                        };
                    default:
                        throw new NotSupportedException();
                }
            }
            case 1: // Controls
            {
                switch (property)
                {
                    case "switch":
                        return new JObject
                        {
                            { "switch", value },
                        };
                    case "fanSpeed":
                        // Comparisons are case-sensitive. Off sends only switch off and no state
                        // field.
                        if (value == "Off")
                        {
                            return new JObject
                            {
                                { "switch", "off" },
                            };
                        }
                        if (value == "Low")
                        {
                            return new JObject
                            {
                                { "switch", "on" },
                                { "state", 1 },
                            };
                        }
                        if (value == "High")
                        {
                            return new JObject
                            {
                                { "switch", "on" },
                                { "state", 2 },
                            };
                        }
                        // Any speed other than Off, Low or High, for example "Medium", throws.
                        throw new NotSupportedException();
                    default:
                        throw new NotSupportedException();
                }
            }
            default:
                throw new NotSupportedException();
        }
    }

    internal override void LoadState(JObject jObject)
    {
        base.LoadState(jObject);

        // Every key read below is optional; a missing key keeps the field's previous value, so
        // partial state payloads merge into the cache.
        JToken jLevel;
        if (jObject.TryGetValue("lightbright", out jLevel))
        {
            brightness = (int)jLevel;
        }

        JToken jSwitch;
        if (jObject.TryGetValue("lightswitch", out jSwitch))
        {
            this.switchValue = (int)jSwitch == 1 ? "on" : "off";
        }

        JToken jLightRedColor, jLightGreenColor, jLightBlueColor;
        // All three components must be present; because && short-circuits, a payload with only
        // lightRcolor leaves color unchanged. For example, 255, 0, 0 is converted by RGBToHex and
        // cached as the hex string.
        if (jObject.TryGetValue("lightRcolor", out jLightRedColor)
            && jObject.TryGetValue("lightGcolor", out jLightGreenColor)
            && jObject.TryGetValue("lightBcolor", out jLightBlueColor))
        {
            this.color = ColorConverter.RGBToHex((int)jLightRedColor, (int)jLightGreenColor, (int)jLightBlueColor);
        }

        JToken jFanSwitch;
        if (jObject.TryGetValue("switch", out jFanSwitch))
        {
            this.fanSwitchValue = (string)jFanSwitch;
        }

        JToken jSwitchState;
        if (jObject.TryGetValue("state", out jSwitchState))
        {
            this.powerLevel = (int)jSwitchState;
        }
    }

    /// <summary>
    /// Applies a local change optimistically, mirroring GetChangeRequestParams; unknown properties or speeds are
    /// ignored here rather than throwing.
    /// </summary>
    internal override void OnSuccessfulChangeRequest(string eventName, int h, string property, string value)
    {
        base.OnSuccessfulChangeRequest(eventName, h, property, value);

        if (h == 0) // Lighting
        {
            switch (property)
            {
                case "color":
                    this.color = value;
                    break;
                case "level":
                    this.brightness = int.Parse(value);
                    break;
                case "switch":
                    this.switchValue = value;
                    break;
            }
        }
        else if (h == 1) // Controls
        {
            switch (property)
            {
                case "switch":
                    this.fanSwitchValue = value;
                    break;
                case "fanSpeed":
                    // Off clears only the switch and keeps powerLevel. So the sequence High, then
                    // Off, then a plain switch "on" makes UpdateVariables report High again.
                    if (value == "Off")
                    {
                        this.fanSwitchValue = "off";
                    }
                    else if (value == "Low")
                    {
                        this.fanSwitchValue = "on";
                        this.powerLevel = 1;
                    }
                    else if (value == "High")
                    {
                        this.fanSwitchValue = "on";
                        this.powerLevel = 2;
                    }
                    break;
            }
        }
    }

    internal override void UpdateVariables()
    {
        base.UpdateVariables();

        // Each variable is routed by its Channel and Attribute; channels and attributes not
        // handled here are left untouched.
        foreach (EwelinkVariable c in Variables)
        {
            if (c.Channel == 0) // Lighting
            {
                switch (c.Attribute)
                {
                    case "color":
                    {
                        c.SetVariable(color);
                        break;
                    }
                    case "level":
                    {
                        c.SetVariable(this.brightness.ToString());
                        break;
                    }
                    case "switch":
                        c.SetVariable(this.switchValue);
                        break;
                }
            }
            else if (c.Channel == 1) // Controls
            {
                switch (c.Attribute)
                {
                    case "switch":
                        c.SetVariable(this.fanSwitchValue);
                        break;
                    case "fanSpeed":
                    {
                        // Any value other than exactly "on", including null before any state
                        // arrives, reports Off. When the fan is on but powerLevel is 0 or above 2,
                        // nothing is set and the variable keeps its prior value.
                        if (this.fanSwitchValue == "on")
                        {
                            switch (this.powerLevel)
                            {
                                case 1:
                                    c.SetVariable("Low");
                                    break;
                                case 2:
                                    c.SetVariable("High");
                                    break;
                            }
                        }
                        else
                        {
                            c.SetVariable("Off");
                        }
                        break;
                    }
                }
            }
        }
    }
}
}
