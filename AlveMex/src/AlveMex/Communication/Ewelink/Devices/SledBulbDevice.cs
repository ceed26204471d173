/*
 * Keeps the last known state of a bulb that has separate white channels and RGB channels, and
 * converts between that state, device JSON and attribute variables. GetChangeRequestParams builds
 * the JSON for a write. OnSuccessfulChangeRequest copies the written value into the private fields
 * only after the write succeeds. LoadState fills the same fields from device JSON, and
 * UpdateVariables pushes them to the variables. A colorTemp write works out a mode in
 * GetChangeRequestParams and keeps it in _colorTempLevel, so the success call must come after the
 * request built for that same write.
 */
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlveMex.Communication
{
internal sealed class SledBulbDevice : EwelinkDevice
{
    public SledBulbDevice(string deviceId, string deviceKey, EwelinkUiid uiid) : base(deviceId, deviceKey, uiid)
    {
    }

    #region Level 

    /// <summary>
    /// Last known state, filled from incoming JSON or from writes, and pushed to variables by
    /// UpdateVariables.
    /// </summary>
    private int _level;
    /// <summary>
    /// Hex color string from a color write or built from the RGB channels; set to #FFFFFF whenever
    /// a channel0/channel1 state is loaded.
    /// </summary>
    private string _color;
    /// <summary>
    /// Raw value from the JSON state field or from the last successful switch write, passed on
    /// unchanged.
    /// </summary>
    private string _switch;
    /// <summary>
    /// 1, 2 or 3 once chosen from a temperature or read from channel0/channel1; stays 0 until one
    /// of those sets it.
    /// </summary>
    private int _colorTempMode;
    /// <summary>
    /// Written only in GetChangeRequestParams and read only in OnSuccessfulChangeRequest.
    /// </summary>
    private int _colorTempLevel;

    #region ConvertJObject

    /// <summary>
    /// Builds the JSON for one attribute write without changing the stored state, except the
    /// pending mode for colorTemp; any other attribute name throws NotSupportedException.
    /// </summary>
    internal override JObject GetChangeRequestParams(string cType, int cNum, string cName, string variableValue)
    {
        int level;
        int colorTempMode;

        switch (cName)
        {
            case "level":
            case "colorTemp":
                level = _level;
                colorTempMode = _colorTempMode;

                // Each write changes one value and takes the other from the stored state: a level
                // write keeps the current mode, and a colorTemp write keeps the current level.
                if (cName == "level")
                    level = int.Parse(variableValue);
                else
                {
                    // calculate mode from the temperature
                    int colorTemp = int.Parse(variableValue);

                    // Traced through the thresholds: 2800 gives mode 3, 4500 gives mode 2, and
                    // 6500 gives mode 1.
                    if (colorTemp < 3833)
                        colorTempMode = 3;
                    else if (colorTemp > 5166)
                        colorTempMode = 1;
                    else
                        colorTempMode = 2;

                    // Holds the chosen mode so that OnSuccessfulChangeRequest can apply it once the
                    // write goes through. _colorTempMode itself is left unchanged here.
                    _colorTempLevel = colorTempMode;
                }

                // Maps level 0..100 onto 25..255; for example, level 50 gives 25 + round(115) =
                // 140, and level 100 gives 255.
                string pwm = (25 + (int)Math.Round((level / 100d) * 230)).ToString();

                JObject a2 = new JObject()
                {
                    ["zyx_mode"] = 1,
                    ["channel2"] = "0",
                    ["channel3"] = "0",
                    ["channel4"] = "0",
                };

                // Mode 1 drives only channel0, mode 3 only channel1, and mode 2 both; if the
                // stored mode is still 0, neither channel is set.
                switch (colorTempMode)
                {
                    case 1:
                        a2["channel0"] = pwm;
                        a2["channel1"] = "0";
                        break;
                    case 2:
                        a2["channel0"] = pwm;
                        a2["channel1"] = pwm;
                        break;
                    case 3:
                        a2["channel0"] = "0";
                        a2["channel1"] = pwm;
                        break;
                }

                return a2;
            case "switch":
                return new JObject()
                {
                    ["state"] = variableValue,
                };
            // Color uses mode 2 and sets channel0 and channel1 to zero, so the white channels go
            // dark while RGB is shown.
            case "color":
                // convert hex to rgb
                ColorConverter.HexToRgb(variableValue, out int r, out int g, out int b);

                return new JObject()
                {
                    ["zyx_mode"] = 2,
                    ["channel0"] = "0",
                    ["channel1"] = "0",
                    ["channel2"] = r.ToString(),
                    ["channel3"] = g.ToString(),
                    ["channel4"] = b.ToString(),
                };
            default:
                throw new NotSupportedException();
        }
    }

    internal override void LoadState(JObject json)
    {
        base.LoadState(json);

        int mode;

        // An explicit zyx_mode wins; without one, the mode is guessed from which channel keys are
        // present, and -1 leaves everything but the switch state untouched.
        if (json.TryGetValue("zyx_mode", out JToken modeToken))
            mode = (int)modeToken;
        else if (json.ContainsKey("channel0"))
            mode = 1;
        else if (json.ContainsKey("channel2"))
            mode = 2;
        else
            mode = -1;

        switch (mode)
        {
            case 1:
                int v0 = (int)json["channel0"];
                int v1 = (int)json["channel1"];

                // v1 == 0 is tested first, so both channels at zero counts as mode 1; two
                // different non-zero values leave the mode unchanged.
                if (v1 == 0)
                    _colorTempMode = 1;
                else if (v0 == v1)
                    _colorTempMode = 2;
                else if (v0 == 0)
                    _colorTempMode = 3;

                // Reverses the write formula on the brighter channel; for example, 140 gives
                // round(115 / 230 * 100) = 50.
                double l = Math.Round(((Math.Max(v0, v1) - 25d) / 230) * 100, 0);

                // Clamped to at least 1, so a channel at 25 or below never reports level 0.
                _level = (int)Math.Max(l, 1d);
                _color = "#FFFFFF";
                break;
            // An RGB state updates only the color; level and mode keep their earlier values.
            case 2:
                int r = (int)json["channel2"];
                int g = (int)json["channel3"];
                int b = (int)json["channel4"];

                _color = ColorConverter.RGBToHex(r, g, b);
                break;
        }
        
        // Read for every mode, including when no mode could be found.
        if (json.TryGetValue("state", out var stateObj))
        {
            _switch = (string)stateObj;
        }
    }

    internal override void OnSuccessfulChangeRequest(string cType, int cNum, string cName, string variableValue)
    {
        base.OnSuccessfulChangeRequest(cType, cNum, cName, variableValue);

        switch (cName)
        {
            case "level":
                _level = int.Parse(variableValue);
                break;
            case "color":
                _color = variableValue;
                break;
            case "colorTemp":
                // Applies the mode that GetChangeRequestParams worked out from the requested temperature.
                _colorTempMode = _colorTempLevel;
                break;
            case "switch":
                _switch = variableValue;
                break;
            // Other attribute names are left to the base class only.
            default:
                return;
        }
    }

    #endregion

    #endregion

    #region Variables

    internal override void UpdateVariables()
    {
        base.UpdateVariables();
        foreach (EwelinkVariable variable in Variables)
        {
            switch (variable.Attribute)
            {
                case "level":
                    variable.SetVariable(_level.ToString());
                    break;
                case "color":
                    variable.SetVariable(_color);
                    break;
                case "colorTemp":
                    string v;
                    // Each mode reports one fixed temperature: mode 1 is 6500, mode 3 is 2800, and
                    // any other mode is 4500. These values fall inside the ranges GetChangeRequestParams uses,
                    // so writing one back gives the same mode.
                    switch (_colorTempMode)
                    {
                        case 1:
                            v = "6500";
                            break;
                        case 3:
                            v = "2800";
                            break;
                        default:
                            v = "4500";
                            break;
                    }
                    variable.SetVariable(v);
                    break;
                case "switch":
                    variable.SetVariable(_switch);
                    break;
                // Attributes other than these four keep whatever the base call set.
                default:
                    continue;
            }
        }
    }

    #endregion

    /// <summary>
    /// The light with the four attributes handled above: level, color, colorTemp and switch.
    /// </summary>
    internal override IEnumerable<Data.Device> CreateDeviceObjects()
    {
        // A single device object that advertises switch, level, color and color-temperature
        // support as a light.
        var builder = new DeviceBuilder(CreateDeviceObjectId());
        builder.Name = Name;
        builder.IsSwitch = true;
        builder.IsSwitchLevel = true;
        builder.IsColorControl = true;
        builder.IsColorTemperature = true;
        builder.SwitchType = SwitchType.Light;
        yield return builder.Build();
    }
}
}
