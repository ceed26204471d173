/*
 * Models a multi-outlet switch device as a map from outlet number to its last known "switch" state
 * string. LoadState fills the map from a status "switches" array, and OnSuccessfulChangeRequest
 * fills it after a confirmed change; UpdateVariables then copies each channel's state into its
 * switch variable. GetChangeRequestParams reads the same map to send the whole switch set, with
 * only the targeted outlet changed. CreateDeviceObjects yields one switch device per configured
 * outlet.
 */
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;


namespace AlveMex.Communication
{
sealed class SwitchOutlet : EwelinkDevice
{
    private readonly int outletCount;
    /// <summary>
    /// Keys are outlet numbers as they appear in messages, not checked against outletCount; values
    /// are the raw state strings.
    /// </summary>
    private readonly Dictionary<int, string> switchStates;


    public SwitchOutlet(string deviceId, string deviceKey, EwelinkUiid uiid, int outletCount)
        : base(deviceId, deviceKey, uiid)
    {
        this.outletCount = outletCount;
        this.switchStates = new Dictionary<int, string>();
    }


    internal int GetOutletCount()
    {
        return outletCount;
    }


    private Dictionary<int, string> GetSwitchStates()
    {
        return this.switchStates;
    }


    public bool IsSupported()
    {
        return true;
    }


    /// <summary>
    /// One switch per outlet; the outlet number is the channel of the device id.
    /// </summary>
    internal override IEnumerable<Data.Device> CreateDeviceObjects()
    {
        // Outlets are numbered from zero but named from one, so outlet 0 of a device named "Desk"
        // is built as "Desk 1".
        for (int outlet = 0; outlet < outletCount; outlet++)
        {
            var builder = new DeviceBuilder(CreateDeviceObjectId(outlet));
            builder.Name = Name + " " + (outlet + 1);
            builder.IsSwitch = true;
            builder.SwitchType = SwitchType.Outlet;
            yield return builder.Build();
        }
    }


    internal override JObject GetChangeRequestParams(string id, int index, string property, string value)
    {
        if (property == "switch")
        {
            JArray switches = new JArray();
            // Sorting by key keeps the array in ascending outlet order; with map {0:"on",
            // 1:"off"}, index 1 and value "on", the result is [{on,0},{on,1}].
            foreach (var entry in this.GetSwitchStates().OrderBy(item => item.Key))
            {
                int outlet = entry.Key;
                string state = outlet == index ? value : entry.Value;
                switches.Add(new JObject
                {
                    ["switch"] = state,
                    ["outlet"] = outlet
                });
            }
            // With no state known yet, only the targeted outlet is sent.
            if (switches.Count == 0)
            {
                switches.Add(new JObject
                {
                    ["switch"] = value,
                    ["outlet"] = index
                });
            }
            return new JObject
            {
                ["switches"] = switches
            };
        }
        // Any property other than "switch" is rejected.
        throw new NotSupportedException();
    }


    internal override void OnSuccessfulChangeRequest(string id, int index, string property, string value)
    {
        base.OnSuccessfulChangeRequest(id, index, property, value);
        if (property == "switch")
        {
            // A later status message may overwrite this, since LoadState writes into the same
            // map.
            this.GetSwitchStates()[index] = value;
        }
    }


    internal override void LoadState(JObject json)
    {
        base.LoadState(json);
        JArray array;
        int outlet;
        string state;
        JToken token;
        if (json.TryGetValue("switches", out token))
        {
            array = token as JArray;
            if (array != null)
            {
                // Entries overwrite earlier states for the same outlet; outlets absent from the
                // message keep their previous state.
                foreach (JToken item in array)
                {
                    outlet = (int)item["outlet"];
                    state = (string)item["switch"];
                    this.GetSwitchStates()[outlet] = state;
                }
            }
        }
    }


    internal override void UpdateVariables()
    {
        base.UpdateVariables();
        foreach (EwelinkVariable property in Variables)
        {
            if (property.Attribute == "switch")
            {
                string state;
                // A switch variable whose channel has no recorded state is reset.
                if (this.GetSwitchStates() != null && this.GetSwitchStates().TryGetValue(property.Channel, out state))
                {
                    property.SetVariable(state);
                }
                else
                {
                    property.ResetVariable();
                }
            }
        }
    }
}
}
