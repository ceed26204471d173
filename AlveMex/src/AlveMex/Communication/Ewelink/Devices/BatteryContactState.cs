/*
 * Models a contact sensor with a battery as one device object flagged as both contact sensor and
 * battery. LoadState parses the JSON state into a battery percent, a contact value and a last
 * action time. UpdateVariables then copies those values into the matching variables, so LoadState
 * must run first for the variables to show new state.
 */
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using System;
using System.Collections.Generic;
using AlveMex.Data;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
internal sealed class BatteryContactState : EwelinkDevice
{
    private String _battery;
    private String _contact;
    private DateTime? _lastContact;
    public BatteryContactState(String deviceId, String deviceKey, EwelinkUiid uiid) : base(deviceId, deviceKey, uiid)
    {
    }
    internal override IEnumerable<Data.Device> CreateDeviceObjects()
    {
        var builder = new DeviceBuilder(CreateDeviceObjectId());
        builder.Name = Name;
        builder.IsContactSensor = true;
        builder.IsBattery = true;
        yield return builder.Build();
    }
    internal override void LoadState(JObject json)
    {
        base.LoadState(json);
        if (json.TryGetValue("battery", out var battery)
            && ((battery.Type == JTokenType.Float) || (battery.Type == JTokenType.Integer)))
        {
            // The raw reading is divided by 3 and scaled to percent: 2.7 gives 90, while 3.2 gives
            // 106.67, which rounds to 107 and is capped to 100 on the next line.
            var percent = (Int32)Math.Round((Double)(Double)battery / 3d * 100d, 0);
            percent = Math.Min(percent, 100);

            _battery = percent.ToString();
        }
        else
        {
            // A missing or non-numeric battery value clears the stored percent instead of keeping
            // the previous one.
            _battery = null;
        }

        if ((json.TryGetValue("actionTime", out var actionTime)) && (actionTime.Type == JTokenType.Date))
        {
            _lastContact = (DateTime)actionTime;
        }
        else
        {
            // Without a date-typed actionTime, the last contact time is cleared.
            _lastContact = null;
        }

        // Unlike battery and actionTime, a missing switch key leaves the previous contact value in
        // place.
        if (json.TryGetValue("switch", out var contact))
        {
            _contact = (String)contact;
        }
    }
    internal override void UpdateVariables()
    {
        base.UpdateVariables();

        // Only properties whose attribute is battery, contact or lastContact are updated; others
        // are left untouched.
        foreach (EwelinkVariable property in Variables)
        {
            switch (property.Attribute)
            {
                case "battery":
                    property.SetVariable(_battery);
                    break;
                case "contact":
                    property.SetVariable(_contact);
                    break;
                case "lastContact":
                    property.SetVariable(_lastContact);
                    break;
            }
        }
    }
}
}
