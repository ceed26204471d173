/*
 * Handles an alarm panel entity. It turns requested state names into alarm service calls and
 * reports which security states the panel supports. The supported list comes from the entity's
 * supported_features bit flags, or falls back to a fixed list of all six states when no features
 * are reported.
 */
using AlveMex.Data;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System;

internal sealed class SecurityAlarmPanel : ActionHandlerBase
{
    /// <summary>
    /// Fallback list used when supported_features is zero, missing, or there is no state at all.
    /// </summary>
    private static readonly string[] _supportedStates = new string[]
    {
        "ArmedAway",
        "ArmedCustomBypass",
        "ArmedHome",
        "ArmedNight",
        "Disarmed",
        "Triggered",
    };

    public SecurityAlarmPanel(string variableData) : base(variableData)
    {
    }

    /// <summary>
    /// Adds names in a fixed order and always includes Disarmed; for example, features with only
    /// the ArmedHome flag give ["ArmedHome", "Disarmed"].
    /// </summary>
    private string[] ConvertSupportedStates(SecurityStateFlags features)
    {
        var list = new List<string>();

        if (features.HasFlag(SecurityStateFlags.ArmedAway))
            list.Add("ArmedAway");
        if (features.HasFlag(SecurityStateFlags.ArmedCustomBypass))
            list.Add("ArmedCustomBypass");
        if (features.HasFlag(SecurityStateFlags.ArmedHome))
            list.Add("ArmedHome");
        if (features.HasFlag(SecurityStateFlags.ArmedNight))
            list.Add("ArmedNight");

        list.Add("Disarmed");

        if (features.HasFlag(SecurityStateFlags.Triggered))
            list.Add("Triggered");

        return list.ToArray();
    }

    /// <summary>
    /// Only the state attribute is accepted, and each known value maps to exactly one service; any
    /// other attribute or value throws NotSupportedException.
    /// </summary>
    public override async Task SetAlarmStateAsync(HomeAssistantVariableItem item, string value, CancellationToken ct)
    {
        switch (item.Attribute())
        {
            case "state":
                switch (value)
                {
                    case "armed_custom_bypass":
                        await CallServiceAsync("alarm_arm_custom_bypass", ct);
                        return;
                    case "armed_home":
                        await CallServiceAsync("alarm_arm_home", ct);
                        return;
                    case "armed_away":
                        await CallServiceAsync("alarm_arm_away", ct);
                        return;
                    case "armed_night":
                        await CallServiceAsync("alarm_arm_night", ct);
                        return;
                    case "triggered":
                        await CallServiceAsync("alarm_trigger", ct);
                        return;
                    case "disarmed":
                        await CallServiceAsync("alarm_disarm", ct);
                        return;
                }
                throw new NotSupportedException();
        }
        throw new NotSupportedException();
    }

    protected override bool TryGetProperty(string key, out object value)
    {
        if (key == "supported_security_states")
        {
            // A null state or a missing or null supported_features field becomes 0 through the
            // null-conditional and GetValueOrDefault.
            int features = ((int?)GetState()?["supported_features"]).GetValueOrDefault();
            if (features != 0)
                value = ConvertSupportedStates((SecurityStateFlags)features);
            else
                value = _supportedStates;
            return true;
        }
        value = null;
        return false;
    }
}
