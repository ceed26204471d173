using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
/// <summary>
/// Turns light variable writes into service calls and reads light attributes back as variable
/// values.
/// </summary>
internal sealed class HALightEntity : HAEntity
{
    public HALightEntity(string name) : base(name)
    {
    }

    public override async Task SetVariableFromView(HomeAssistantVariable variable, string value, CancellationToken cancellationToken)
    {
        switch (variable.Attribute)
        {
            case "brightness":
                // A brightness of "0" turns the light off rather than sending brightness 0. Any
                // other value must parse as an integer or int.Parse throws.
                if (value == "0")
                {
                    await this.CallService("turn_off", cancellationToken);
                }
                else
                {
                    await this.CallService("turn_on", new Dictionary<string, JToken> { { "brightness", int.Parse(value) } }, cancellationToken);
                }
                break;
            case "color_temp_k":
            {
                double? maxMireds = (double?)Attributes["max_mireds"];
                double? minMireds = (double?)Attributes["min_mireds"];
                // Both mired bounds are needed to scale Kelvin, so the command fails rather than
                // guess a range.
                if (!maxMireds.HasValue || !minMireds.HasValue)
                {
                    throw new Exception("Invalid 'max_mireds' & 'min_mireds' state.");
                }

                double kelvin = double.Parse(value);
                // Linear map with 2000 K landing on max_mireds and 6500 K on min_mireds. For
                // example, with max 500 and min 153, 4250 K gives (153-500)*2250/4500+500 = 326.
                int mireds = (int)((minMireds.Value - maxMireds.Value) * (kelvin - 2000d) / 4500d + maxMireds.Value);
                await this.CallService("turn_on", new Dictionary<string, JToken> { { "color_temp", mireds } }, cancellationToken);
                break;
            }
            case "hex_color":
            {
                double hue, saturation, brightness;
                ColorConverter.HexToHsv(value, out hue, out saturation, out brightness);
                JArray hsColor = new JArray();
                // Hue and saturation come back as fractions and are scaled to 0-360 and 0-100.
                // Brightness is parsed but not sent.
                hsColor.Add(Math.Round(hue * 360d, 2));
                hsColor.Add(Math.Round(saturation * 100d, 2));
                await this.CallService("turn_on", new Dictionary<string, JToken> { { "hs_color", hsColor } }, cancellationToken);
                break;
            }
            case "state":
                // The value is appended verbatim, so "on" becomes turn_on and "off" becomes
                // turn_off.
                await this.CallService("turn_" + value, cancellationToken);
                break;
            default:
                throw new NotSupportedException();
        }
    }

    protected override bool ShouldUpdateVariableDuringSet(string name)
    {
        return true;
    }

    protected override bool TryGetCustomAttribute(string name, out object value)
    {
        switch (name)
        {
            case "color_temp_k":
            {
                double? colorTemp = (double?)Attributes["color_temp"];
                double? maxMireds = (double?)Attributes["max_mireds"];
                double? minMireds = (double?)Attributes["min_mireds"];
                // This is the inverse of the write mapping. For example, 326 mireds with bounds
                // 153/500 gives 4500*(326-500)/(153-500)+2000 = 4256 K.
                if (colorTemp.HasValue && maxMireds.HasValue && minMireds.HasValue)
                {
                    value = (int)(4500d * (colorTemp.Value - maxMireds.Value) / (minMireds.Value - maxMireds.Value) + 2000d);
                    return true;
                }
                break;
            }
            case "hex_color":
            {
                JArray hsColor = Attributes["hs_color"] as JArray;
                // A missing or malformed hs_color is still reported as converted, with a null
                // value.
                if (hsColor == null || hsColor.Count != 2)
                {
                    value = null;
                    return true;
                }

                double hue = (double)hsColor[0];
                double saturation = (double)hsColor[1];
                // Brightness is fixed at 1, so the hex string carries only hue and saturation.
                value = ColorConverter.HsvToHex(hue / 360d, saturation / 100d, 1d);
                return true;
            }
            default:
                value = null;
                return false;
        }

        // Reached only when a color_temp_k attribute is missing; it still counts as converted,
        // with a null value.
        value = null;
        return true;
    }
}
}
