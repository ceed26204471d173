using AlveMex.Data;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
/// <summary>
/// Sends mode and temperature commands for a water heater entity and exposes its operation list with
/// capitalized names.
/// </summary>
internal sealed class HAWaterHeaterEntity : HAEntity
{
    public HAWaterHeaterEntity(string name) : base(name)
    {
    }

    /// <summary>
    /// Null or empty input gives null rather than an empty string, e.g. "heat" becomes "Heat" and
    /// "" becomes null.
    /// </summary>
    private string Capitalize(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }

        return string.Concat(char.ToUpper(value.First<char>()), value.Substring(1));
    }

    public override async Task SetVariableFromView(HomeAssistantVariable item, string value, CancellationToken token)
    {
        // Only the "state" and "temperature" attributes can be written; any other attribute throws
        // NotSupportedException.
        switch (item.Attribute)
        {
            case "state":
            {
                await CallService("set_operation_mode", new Dictionary<string, JToken>
                {
                    {
                        "operation_mode",
                        value
                    }
                }, token);
                break;
            }

            case "temperature":
            {
                // double.Parse uses the current culture, so "21.5" may fail or misparse where the
                // decimal separator is a comma.
                await CallService("set_temperature", new Dictionary<string, JToken>
                {
                    {
                        "temperature",
                        double.Parse(value)
                    }
                }, token);
                break;
            }

            default:
            {
                throw new NotSupportedException();
            }
        }
    }

    protected override bool ShouldUpdateVariableDuringSet(string command)
    {
        // Returns false only for "temperature"; every other command name, including null, counts
        // as supported.
        if (string.Equals(command, "temperature"))
        {
            return false;
        }

        return true;
    }

    protected override bool TryGetCustomAttribute(string name, out object value)
    {
        if (string.Equals(name, "operation_list"))
        {
            // When attributes or the list are missing, value is null but the method still returns
            // true.
            value = (Attributes?["operation_list"] as JArray)?.Select<JToken, string>(Capitalize).ToArray<string>();
            return true;
        }

        value = null;
        return false;
    }

    protected override bool TryGetUnit(string name, out string value)
    {
        if (string.Equals(name, "current_temperature") || string.Equals(name, "temperature"))
        {
            // Both the current and the target temperature are shown in the hub's temperature
            // unit.
            value = UnitSystem.Temperature;
            return true;
        }

        value = null;
        return false;
    }

    private string Capitalize(JToken token)
    {
        return Capitalize((string)token);
    }
}
}
