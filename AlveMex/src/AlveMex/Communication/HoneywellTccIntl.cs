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
    /// The heating systems of a Total Connect Comfort international account. Each variable names
    /// its device "type|location|system[|zone or hot water]" (system, zone, dhw); the locations'
    /// status gives the system mode, the zones' temperatures and setpoints and the hot water
    /// state, and the weekly schedules of zones and hot water are read once. A change is put to
    /// the system's mode, the zone's heat setpoint or the hot water's state.
    /// </summary>
    internal class HoneywellTccIntl : HoneywellTccAccount
    {
        const string EmeaPath = "/WebAPI/emea/api/v1/";

        readonly Dictionary<string, HoneywellTccIntlDevice> _devices = new Dictionary<string, HoneywellTccIntlDevice>();
        JArray _installation;

        public new AlveMex.Data.HoneywellTccIntl Data => base.Data as AlveMex.Data.HoneywellTccIntl;

        public HoneywellTccIntl(AlveMex.Data.HoneywellTccIntl data) : base(data, new HoneywellTccIntlVariableGenerator())
        {
        }

        protected override string Scope => "EMEA-V1-Basic EMEA-V1-Anonymous EMEA-V1-Get-Current-User-Account";

        public override bool CanMerge(BaseDeviceSource source) => Data.UserId == ((HoneywellTccIntl)source).Data.UserId;

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data)
        {
            return new HoneywellTccIntlVariable(data as AlveMex.Data.HoneywellTccIntlVariable);
        }

        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();

            _devices.Clear();
            foreach (var variable in Variables.OfType<HoneywellTccIntlVariable>().Where(x => x.DeviceId != null))
            {
                if (!_devices.TryGetValue(variable.DeviceId, out var device))
                {
                    switch (variable.DeviceId.Split('|')[0])
                    {
                        case "zone":
                            device = new HoneywellTccIntlZone(variable.DeviceId);
                            break;
                        case "dhw":
                            device = new HoneywellTccIntlDhw(variable.DeviceId);
                            break;
                        default:
                            device = new HoneywellTccIntlSystem(variable.DeviceId);
                            break;
                    }
                    _devices.Add(variable.DeviceId, device);
                }
                device.Variables.Add(variable);
            }
        }

        protected override async Task OnSignedIn(CancellationToken cancellationToken)
        {
            var account = await Call(HttpMethod.Get, EmeaPath + "userAccount", null, cancellationToken);
            Data.UserId = (string)account?["userId"];
        }

        protected override async Task Refresh(CancellationToken cancellationToken)
        {
            if (_installation == null)
                _installation = await Call(HttpMethod.Get, EmeaPath + $"location/installationInfo?userId={Data.UserId}&includeTemperatureControlSystems=True", null, cancellationToken) as JArray;

            foreach (var locationId in _devices.Values.Select(x => x.LocationId).Where(x => x != null).Distinct().ToList())
                LoadStatus(await Call(HttpMethod.Get, EmeaPath + $"location/{locationId}/status?includeTemperatureControlSystems=True", null, cancellationToken) as JObject);

            foreach (var device in _devices.Values.OfType<HoneywellTccIntlScheduleDevice>().Where(x => !x.IsScheduleLoaded).ToList())
            {
                string path = device is HoneywellTccIntlZone ? "temperatureZone/" : "domesticHotWater/";
                device.LoadSchedule(await Call(HttpMethod.Get, EmeaPath + path + device.ObjectId + "/schedule", null, cancellationToken) as JObject);
            }
        }

        /// <summary>
        /// Copies one location's status into the devices of its systems: the system mode (with its
        /// end and whether it is permanent) into each, a zone's temperature and setpoint, the hot
        /// water's state, and each one's hold mode and end; then their variables show it.
        /// </summary>
        internal void LoadStatus(JObject status)
        {
            foreach (JObject system in status?.SelectTokens("gateways[*].temperatureControlSystems[*]").OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                string systemId = (string)system["systemId"];
                var mode = system["systemModeStatus"];
                foreach (var device in _devices.Values.Where(x => x.SystemId == systemId))
                {
                    device.SystemMode = (string)mode?["mode"];
                    device.SystemModeIsPermanent = (bool?)mode?["isPermanent"];
                    device.SystemModeTimeUntil = (DateTime?)mode?["timeUntil"];
                    device.IsOnline = true;
                }

                foreach (JObject zoneStatus in (system["zones"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                {
                    foreach (var zone in _devices.Values.OfType<HoneywellTccIntlZone>().Where(x => x.SystemId == systemId && x.ZoneId == (string)zoneStatus["zoneId"]))
                    {
                        zone.Temperature = (double?)zoneStatus["temperatureStatus"]?["temperature"];
                        zone.HeatSetpoint = (double?)zoneStatus["setpointStatus"]?["targetHeatTemperature"];
                        zone.HoldMode = (string)zoneStatus["setpointStatus"]?["setpointMode"];
                        zone.HoldTimeUntil = (DateTime?)zoneStatus["setpointStatus"]?["until"];
                    }
                }

                if (system["dhw"] is JObject dhwStatus)
                {
                    foreach (var dhw in _devices.Values.OfType<HoneywellTccIntlDhw>().Where(x => x.SystemId == systemId && x.DhwId == (string)dhwStatus["dhwId"]))
                    {
                        dhw.Temperature = (double?)dhwStatus["temperatureStatus"]?["temperature"];
                        dhw.DhwState = (string)dhwStatus["stateStatus"]?["state"];
                        dhw.HoldMode = (string)dhwStatus["stateStatus"]?["mode"];
                        dhw.HoldTimeUntil = (DateTime?)dhwStatus["stateStatus"]?["until"];
                    }
                }

                foreach (var device in _devices.Values.Where(x => x.SystemId == systemId))
                    device.UpdateVariables();
            }
        }

        protected override async Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            var intlVariable = (HoneywellTccIntlVariable)variable;
            if (!_devices.TryGetValue(intlVariable.DeviceId ?? string.Empty, out var device))
                throw new NotSupportedException();

            if (intlVariable.Attribute == HoneywellTccIntlAttributes.systemMode)
            {
                await Call(HttpMethod.Put, EmeaPath + $"temperatureControlSystem/{device.SystemId}/mode", new JObject { ["SystemMode"] = value, ["TimeUntil"] = null, ["Permanent"] = true }, cancellationToken);
                foreach (var systemDevice in _devices.Values.Where(x => x.SystemId == device.SystemId))
                {
                    systemDevice.SystemMode = value;
                    systemDevice.SystemModeIsPermanent = true;
                    systemDevice.SystemModeTimeUntil = null;
                    if (systemDevice is HoneywellTccIntlScheduleDevice scheduleDevice)
                    {
                        if (value == "Away")
                            scheduleDevice.ApplyAway();
                        else if (value == "HeatingOff")
                            scheduleDevice.ApplyHeatingOff();
                        else if (scheduleDevice.IsScheduleLoaded)
                            scheduleDevice.ApplySchedule();
                    }
                    systemDevice.UpdateVariables();
                }
                return;
            }

            if (!(device is HoneywellTccIntlScheduleDevice holdDevice))
                throw new NotSupportedException();

            // A new value holds as the device's hold does now (until its end, else for good); the
            // hold state and its end change the hold of the present value.
            string requestedMode = holdDevice.HoldMode == "TemporaryOverride" ? "TemporaryOverride" : "PermanentOverride";
            object requestedValue = holdDevice is HoneywellTccIntlZone zone ? (object)zone.HeatSetpoint : ((HoneywellTccIntlDhw)holdDevice).DhwState;
            switch (intlVariable.Attribute)
            {
                case HoneywellTccIntlAttributes.heatingSetpoint when holdDevice is HoneywellTccIntlZone:
                    requestedValue = double.Parse(value, CultureInfo.InvariantCulture);
                    break;
                case HoneywellTccIntlAttributes.dhwState when holdDevice is HoneywellTccIntlDhw:
                    requestedValue = value;
                    break;
                case HoneywellTccIntlAttributes.holdState:
                    requestedMode = value;
                    break;
                case HoneywellTccIntlAttributes.holdEndTime:
                    var end = DateTime.Parse(value, CultureInfo.CurrentCulture);
                    holdDevice.HoldTimeUntil = (end < DateTime.Now ? end.AddDays(1) : end).ToUniversalTime();
                    requestedMode = "TemporaryOverride";
                    break;
                default:
                    throw new NotSupportedException($"{intlVariable.Attribute} is read-only.");
            }

            holdDevice.GetHoldRequestParams(requestedMode, requestedValue, out string mode, out object holdValue, out DateTime? timeUntil);
            string until = timeUntil?.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            if (holdDevice is HoneywellTccIntlZone heatingZone)
            {
                await Call(HttpMethod.Put, EmeaPath + $"temperatureZone/{heatingZone.ZoneId}/heatSetpoint", new JObject { ["HeatSetpointValue"] = holdValue == null ? null : new JValue(holdValue), ["SetpointMode"] = mode, ["TimeUntil"] = until }, cancellationToken);
                if (holdValue is double setpoint)
                    heatingZone.HeatSetpoint = setpoint;
            }
            else
            {
                var dhw = (HoneywellTccIntlDhw)holdDevice;
                await Call(HttpMethod.Put, EmeaPath + $"domesticHotWater/{dhw.DhwId}/state", new JObject { ["State"] = (string)holdValue, ["Mode"] = mode, ["UntilTime"] = until }, cancellationToken);
                if (holdValue is string state)
                    dhw.DhwState = state;
            }
            holdDevice.HoldMode = mode;
            holdDevice.HoldTimeUntil = timeUntil;
            if (mode == "FollowSchedule" && holdDevice.IsScheduleLoaded)
                holdDevice.ApplySchedule();
            holdDevice.UpdateVariables();
        }

        /// <summary>
        /// Each system of the installation is a device (its mode), with its zones and hot water.
        /// </summary>
        internal override Task<IEnumerable<Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var list = new List<Device>();
            foreach (JObject location in _installation?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
            {
                string locationId = (string)location["locationInfo"]?["locationId"];
                foreach (JObject system in location.SelectTokens("gateways[*].temperatureControlSystems[*]").OfType<JObject>())
                {
                    string systemId = $"{locationId}|{(string)system["systemId"]}";
                    list.Add(new DeviceBuilder("system|" + systemId) { Name = (string)location["locationInfo"]?["name"], SwitchType = SwitchType.Thermostat, IsThermostatMode = true }.Build());
                    foreach (JObject zone in (system["zones"] as JArray)?.OfType<JObject>() ?? Enumerable.Empty<JObject>())
                        list.Add(new DeviceBuilder($"zone|{systemId}|{(string)zone["zoneId"]}") { Name = (string)zone["name"], SwitchType = SwitchType.Thermostat, IsTemperatureMeasurement = true, IsThermostatHeatingSetpoint = true, IsThermostatHold = true }.Build());
                    if (system["dhw"] is JObject dhw)
                        list.Add(new DeviceBuilder($"dhw|{systemId}|{(string)dhw["dhwId"]}") { Name = "Hot Water", SwitchType = SwitchType.Switch, IsSwitch = true, IsTemperatureMeasurement = true, IsThermostatHold = true }.Build());
                }
            }
            return Task.FromResult<IEnumerable<Device>>(list);
        }
    }
}
