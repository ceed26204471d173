/*
 * Keeps the last known "switch" value of one on/off device and pushes it to the UI. The value
 * comes from state reports through LoadState, or from accepted commands through
 * OnSuccessfulChangeRequest. UpdateVariables then copies it onto every variable whose Attribute is
 * "switch". Only the "switch" status can be sent as a command.
 */
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using Newtonsoft.Json.Linq;
using System;

namespace AlveMex.Communication
{
/// <summary>
/// Holds the last known "switch" value so UpdateVariables can push it onto the matching property after a
/// report or a command reply.
/// </summary>
internal sealed class SwitchDevice : EwelinkDevice
{
    // Fields
    private string switchState;

    // Constructors
    public SwitchDevice(string deviceId, string deviceKey, EwelinkUiid uiid)
        : base(deviceId, deviceKey, uiid)
    {
    }

    // Methods
    public bool IsSupported()
    {
        return true;
    }

    /// <summary>
    /// Yields exactly one device object, marked as a plain switch and named after this device.
    /// </summary>
    internal override System.Collections.Generic.IEnumerable<Data.Device> CreateDeviceObjects()
    {
        var builder = new DeviceBuilder(CreateDeviceObjectId());
        builder.Name = Name;
        builder.IsSwitch = true;
        builder.SwitchType = SwitchType.Switch;
        yield return builder.Build();
    }

    /// <summary>
    /// Builds the command payload, for example status "switch" with val "on" gives {"switch":"on"}.
    /// </summary>
    internal override JObject GetChangeRequestParams(string id, int index, string status, string val)
    {
        if (status == "switch")
        {
            JObject message = new JObject
            {
                ["switch"] = val
            };
            return message;
        }
        // Any status other than "switch" is rejected here, so no request is built for it.
        throw new NotSupportedException();
    }

    internal override void LoadState(JObject data)
    {
        base.LoadState(data);
        JToken obj;
        // If a report has no "switch" key, the cached value is left as it was rather than cleared.
        if (data.TryGetValue("switch", out obj))
        {
            this.switchState = (string)obj;
        }
    }

    internal override void OnSuccessfulChangeRequest(string id, int index, string status, string val)
    {
        base.OnSuccessfulChangeRequest(id, index, status, val);
        if (status == "switch")
        {
            // Cache the value the command sent so the next UpdateVariables shows it.
            this.switchState = val;
        }
    }

    internal override void UpdateVariables()
    {
        // The base variables are updated first, then every variable bound to "switch" gets the
        // cached value, which is null until a report or command sets it.
        base.UpdateVariables();
        foreach (EwelinkVariable property in Variables)
        {
            if (property.Attribute == "switch")
            {
                property.SetVariable(this.switchState);
            }
        }
    }
}
}
