/*
 * Small helper types: a string value stamped with the local time it was last set, a plain
 * configuration record with aliases and options, and accessors that return translated thermostat
 * mode labels.
 */
using System;
using System.Collections.Generic;

internal sealed class TimestampedValue
{
    public DateTime Timestamp { get; private set; }

    public string Value { get; private set; }

    /// <summary>
    /// Update is the only way to change Timestamp and Value, so they always change together. Before
    /// the first call Value is null and Timestamp is DateTime's default.
    /// </summary>
    public void Update(string value)
    {
        // DateTime.Now is local time, so timestamps shift with the machine's time-zone or
        // daylight-saving changes.
        this.Timestamp = DateTime.Now;
        this.Value = value;
    }
}

internal sealed class ConfigEntry
{
    internal string Key { get; set; }
    internal string Label { get; set; }
    internal string[] Aliases { get; set; }
    internal Dictionary<string, string> Options { get; set; }
}

internal static class ThermostatModeLabels
{
    /// <summary>
    /// Each accessor looks its label up again on every call; nothing is cached here.
    /// </summary>
    internal static string Away()
    {
        return AlveMex.Data.Translations.Translations.Get("Away");
    }     
    
    internal static string FrostGuard()
    {
        return AlveMex.Data.Translations.Translations.Get("Frost-Guard");
    }
    
    internal static string Schedule()
    {
        return AlveMex.Data.Translations.Translations.Get("Schedule");
    }
    
    internal static string ManualBoost()
    {
        return AlveMex.Data.Translations.Translations.Get("Manual Boost");
    }
    
    internal static string Eco()
    {
        return AlveMex.Data.Translations.Translations.Get("Eco");
    }
    
    internal static string Night()
    {
        return AlveMex.Data.Translations.Translations.Get("Night");
    }
    
    internal static string Comfort()
    {
        return AlveMex.Data.Translations.Translations.Get("Comfort");
    }
    
    internal static string ComfortPlus()
    {
        return AlveMex.Data.Translations.Translations.Get("Comfort+");
    }
}
