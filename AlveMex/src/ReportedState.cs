/*
 * Holds a device's id, name and a string-keyed map of reported states, with helpers that check
 * that map for online status and supported capabilities.
 */
using System;
using System.Collections.Generic;

sealed class ReportedState
{
    private String hueID;
    private String hueName;
    private readonly Dictionary<String, String> attributes;

    public ReportedState()
    {
        this.attributes = new Dictionary<String, String>();
    }

    internal String Id()
    {
        return this.hueID;
    }

    internal void Id(String hueID)
    {
        this.hueID = hueID;
    }

    internal String Name()
    {
        return this.hueName;
    }

    internal void Name(String hueName)
    {
        this.hueName = hueName;
    }

    internal Dictionary<String, String> States()
    {
        // Returns the stored dictionary itself; callers fill it directly, and the checks below
        // read it.
        return this.attributes;
    }

    public Boolean IsOnline()
    {
        // Online only when the stored value is exactly the lowercase string "true".
        return DictionaryHelper.getValueAsString(this.States(), "online") == "true";
    }

    public Boolean HasOnOff()
    {
        // Only the presence of the key is checked, so a capability with any value, even an empty
        // one, counts as supported.
        return this.States().ContainsKey("onOff");
    }

    public Boolean HasBrightness()
    {
        return this.States().ContainsKey("brightness");
    }

    public Boolean HasColor()
    {
        return this.States().ContainsKey("color");
    }

    public Boolean HasColorTemperature()
    {
        return this.States().ContainsKey("colorTemperature");
    }
}
