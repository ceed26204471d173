using System;
using System.Collections.Generic;
using AlveMex.Data;
using Newtonsoft.Json.Linq;

internal sealed class BatteryContactState : UpnpEntity
{
    private String _battery;
    private String _contact;
    private DateTime? _lastContact;
    public BatteryContactState(String identifier, String name, DeviceContext context) : base(identifier, name, context)
    {
    }
    internal override IEnumerable<Device> GetDevices()
    {
        yield break;
    }
    /// <summary>
    /// Battery and last contact are reset to null when missing or of the wrong type, but the
    /// contact value keeps its previous reading.
    /// </summary>
    internal override void ProcessJson(JObject json)
    {
        base.ProcessJson(json);
        if (json.TryGetValue("battery", out var battery)
            && ((battery.Type == JTokenType.Float) || (battery.Type == JTokenType.Integer)))
        {
            // Treats the reading as a fraction of 3, e.g. 2.7 becomes 90 and 3.3 gives 110, then
            // capped at 100.
            var percent = (Int32)Math.Round((Double)(Double)battery / 3d * 100d, 0);
            percent = Math.Min(percent, 100);

            _battery = percent.ToString();
        }
        else
        {
            _battery = null;
        }

        if ((json.TryGetValue("actionTime", out var actionTime)) && (actionTime.Type == JTokenType.Date))
        {
            _lastContact = (DateTime)actionTime;
        }
        else
        {
            _lastContact = null;
        }

        if (json.TryGetValue("switch", out var contact))
        {
            _contact = (String)contact;
        }
    }
    internal override void Refresh()
    {
        base.Refresh();

        // Only properties whose c() value is battery, contact or lastContact are updated; others
        // are left untouched.
        foreach (DeviceProperty2 property in GetItems())
        {
            switch (property.c())
            {
                case "battery":
                    property.d(_battery);
                    break;
                case "contact":
                    property.d(_contact);
                    break;
                case "lastContact":
                    property.a(_lastContact);
                    break;
            }
        }
    }
}
