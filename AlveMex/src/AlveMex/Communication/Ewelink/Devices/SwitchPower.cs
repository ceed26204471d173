/*
 * Models one eWeLink outlet that switches a load and reports power, voltage and current. Readings
 * arrive as JSON through LoadState, and the switch state also arrives through a confirmed change
 * request; both are cached as strings. UpdateVariables then copies each cached string onto every
 * variable whose attribute matches. Only "switch" can be changed; any other attribute throws.
 */
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace AlveMex.Communication
{
    class SwitchPower : EwelinkDevice
    {
        /// <summary>
        /// Last reported values, kept as strings; each stays null until its key first appears in a
        /// state update.
        /// </summary>
        string _switch;
        string _power;
        string _voltage;
        string _current;

        public override bool LocalAccess => true;

        public SwitchPower(string deviceId, string deviceKey, EwelinkUiid uiid) : base(deviceId, deviceKey, uiid) { }

        internal override IEnumerable<Data.Device> CreateDeviceObjects()
        {
            // All four capabilities sit on a single device object, so the meter readings and the
            // switch share one id.
            var builder = new DeviceBuilder(CreateDeviceObjectId());
            builder.Name = Name;
            builder.IsSwitch = true;
            builder.IsPowerMeter = true;
            builder.IsVoltageMeasurement = true;
            builder.IsCurrentMeasurement = true;
            builder.SwitchType = SwitchType.Outlet;
            yield return builder.Build();
        }

        internal override JObject GetChangeRequestParams(string deviceId, int channel, string attribute, string value)
        {
            switch (attribute)
            {
                case "switch":
                    // The value is passed through unchanged, e.g. a change to "on" sends
                    // {"switch":"on"}.
                    return new JObject { { "switch", value } };
                default:
                    throw new System.NotSupportedException();
            }
        }

        internal override void LoadState(JObject state)
        {
            base.LoadState(state);
            // A key missing from the state leaves the earlier value in place, so partial updates
            // keep older readings.
            if (state.TryGetValue("switch", out JToken value))
                _switch = (string)value;
            if (state.TryGetValue("voltage", out value))
                _voltage = value.ToStandardizedString();
            if (state.TryGetValue("current", out value))
                _current = value.ToStandardizedString();
            if (state.TryGetValue("power", out value))
                _power = value.ToStandardizedString();
        }

        internal override void OnSuccessfulChangeRequest(string deviceId, int channel, string attribute, string value)
        {
            base.OnSuccessfulChangeRequest(deviceId, channel, attribute, value);
            // The cache is updated only after the request succeeds, so the next UpdateVariables
            // shows the new switch state.
            switch (attribute)
            {
                case "switch":
                    _switch = value;
                    break;
            }
        }

        internal override void UpdateVariables()
        {
            base.UpdateVariables();
            foreach (var variable in Variables)
            {
                // Variables with any other attribute are left untouched here.
                switch (variable.Attribute)
                {
                    case "switch":
                        variable.SetVariable(_switch);
                        break;
                    case "power":
                        variable.SetVariable(_power);
                        break;
                    case "voltage":
                        variable.SetVariable(_voltage);
                        break;
                    case "current":
                        variable.SetVariable(_current);
                        break;
                }
            }
        }
    }
}
