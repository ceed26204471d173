using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// The thermostats of a Total Connect Comfort account: the account's locations are read with
    /// all their devices (thermostat and fan values, humidity), and a change is put to the
    /// device's thermostat or fan values.
    /// </summary>
    internal class HoneywellTccClient : HoneywellTccAccount
    {
        /// <summary>
        /// The last answer for each device, by device id.
        /// </summary>
        readonly Dictionary<string, JObject> _devices = new Dictionary<string, JObject>();

        public new AlveMex.Data.HoneywellTccClient Data => base.Data as AlveMex.Data.HoneywellTccClient;

        public HoneywellTccClient(AlveMex.Data.HoneywellTccClient data) : this(data, new HoneywellTccVariableGenerator())
        {
        }

        protected HoneywellTccClient(AlveMex.Data.BaseDeviceSource data, BaseVariableGenerator variableGenerator) : base(data, variableGenerator)
        {
        }

        protected override string Scope => "TccRestApi";

        public override bool CanMerge(BaseDeviceSource source) => source.GetType() == GetType() && UserId == ((HoneywellTccClient)source).UserId;

        protected virtual string UserId
        {
            get { return Data.UserId; }
            set { Data.UserId = value; }
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new HoneywellTccDevice(data as AlveMex.Data.HoneywellTccVariable);
        }

        protected override async Task OnSignedIn(CancellationToken cancellationToken)
        {
            var account = await Call(HttpMethod.Get, "/WebApi/api/accountInfo", null, cancellationToken);
            UserId = (string)account?["userID"];
        }

        protected override async Task Refresh(CancellationToken cancellationToken)
        {
            var locations = await Call(HttpMethod.Get, $"/WebApi/api/locations?userId={UserId}&allData=True", null, cancellationToken);
            foreach (JObject device in locations?.SelectTokens("$[*].devices[*]").OfType<JObject>() ?? Enumerable.Empty<JObject>())
                _devices[(string)device["deviceID"]] = device;
            UpdateVariables();
        }

        protected virtual void UpdateVariables()
        {
            foreach (var variable in Variables.OfType<HoneywellTccDevice>())
                SetValue(variable, variable.DeviceId(), variable.Attribute().ToString());
        }

        protected void SetValue(BaseDeviceVariable variable, string deviceId, string attribute)
        {
            _devices.TryGetValue(deviceId ?? string.Empty, out var device);
            string value = ReadAttribute(device, attribute);
            if (value != null)
                variable.SetVariable(value);
            else
                variable.ResetVariable();
        }

        /// <summary>
        /// Reads one value (a HoneywellTccAttribute name) of a device of the locations answer.
        /// </summary>
        internal static string ReadAttribute(JObject device, string attribute)
        {
            var thermostat = device?["thermostat"];
            var values = thermostat?["changeableValues"];
            switch (attribute)
            {
                case "fan_mode":
                    return (string)device?["fan"]?["changeableValues"]?["mode"];
                case "hvac_mode":
                    return (string)values?["mode"];
                case "heat_setpoint":
                    return values?["heatSetpoint"]?["value"]?.ToString(Newtonsoft.Json.Formatting.None);
                case "cool_setpoint":
                    return values?["coolSetpoint"]?["value"]?.ToString(Newtonsoft.Json.Formatting.None);
                case "setpoint_state":
                    return (string)values?["heatSetpoint"]?["status"];
                case "indoor_humidity":
                    return device?["humidity"]?["indoorHumidity"]?.ToString(Newtonsoft.Json.Formatting.None);
                case "outdoor_humidity":
                    return device?["humidity"]?["outdoorHumidity"]?.ToString(Newtonsoft.Json.Formatting.None);
                case "indoor_temperature":
                    return thermostat?["indoorTemperature"]?.ToString(Newtonsoft.Json.Formatting.None);
                case "outdoor_temperature":
                    return thermostat?["outdoorTemperature"]?.ToString(Newtonsoft.Json.Formatting.None);
                case "equipment_output_status":
                    return (string)thermostat?["equipmentOutputStatus"];
                case "hold_activity":
                    return (string)thermostat?["currentSchedulePeriod"]?["period"];
                case "hold_end_time":
                    return (string)values?["heatSetpoint"]?["nextTime"];
                default:
                    return null;
            }
        }

        protected override Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var tccVariable = (HoneywellTccDevice)variable;
            return SendValue(tccVariable.DeviceId(), tccVariable.Attribute().ToString(), value, cancellationToken);
        }

        /// <summary>
        /// The fan mode goes to the fan's values; the system mode, a setpoint (held until the next
        /// period) and the setpoint state go to the thermostat's.
        /// </summary>
        protected async Task SendValue(string deviceId, string attribute, string value, CancellationToken cancellationToken)
        {
            string path = $"/WebApi/api/devices/{deviceId}/thermostat/changeableValues";
            JObject change;
            switch (attribute)
            {
                case "fan_mode":
                    path = $"/WebApi/api/devices/{deviceId}/fan/changeableValues";
                    change = new JObject { ["mode"] = value };
                    break;
                case "hvac_mode":
                    change = new JObject { ["mode"] = value };
                    break;
                case "heat_setpoint":
                case "cool_setpoint":
                    change = new JObject { [attribute == "heat_setpoint" ? "heatSetpoint" : "coolSetpoint"] = new JObject { ["value"] = double.Parse(value, CultureInfo.InvariantCulture), ["status"] = "Temporary" } };
                    break;
                case "setpoint_state":
                    change = new JObject { ["heatSetpoint"] = new JObject { ["status"] = value }, ["coolSetpoint"] = new JObject { ["status"] = value } };
                    break;
                default:
                    throw new NotSupportedException($"{attribute} is read-only.");
            }
            await Call(HttpMethod.Put, path, change, cancellationToken);
            await Refresh(cancellationToken);
        }

        /// <summary>
        /// Each thermostat of the account is a device with its device id as id.
        /// </summary>
        internal override Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            IEnumerable<Device> list = _devices.Values.Where(x => x["thermostat"] != null).Select(x => new DeviceBuilder((string)x["deviceID"])
            {
                Name = (string)x["name"],
                SwitchType = SwitchType.Thermostat,
                IsTemperatureMeasurement = true,
                IsRelativeHumidityMeasurement = x["humidity"]?["indoorHumidity"] != null,
                IsThermostatHeatingSetpoint = true,
                IsThermostatCoolingSetpoint = true,
                IsThermostatMode = true,
                IsThermostatFanMode = x["fan"] != null,
                IsThermostatOperatingState = true,
                IsThermostatHold = true
            }.Build()).ToList();
            return Task.FromResult(list);
        }
    }
}
