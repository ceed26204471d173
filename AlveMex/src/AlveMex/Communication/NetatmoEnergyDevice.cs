/*
 * Tracks one Netatmo heating module and its room, and publishes the results to a set of variables.
 * InitializeData must run first, because battery conversion and Update read ModuleData and
 * HomeData. LoadModuleStatus and LoadRoomStatus take polled JSON, and LoadSetpointData takes
 * locally applied setpoint changes. Update then works out the effective setpoint, hold state and
 * hold activity from the setpoint mode and the selected schedule's timetable. It pushes every
 * value into the variables whose Attribute it recognises. Nothing is computed or published until a
 * reachable room status has been loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    internal class NetatmoEnergyDevice : INetatmoDevice
    {
        internal string ModuleId { get; }

        public IEnumerable<NetatmoVariable> Variables { get; }

        /// <summary>
        /// Effective target temperature chosen by Update from the setpoint mode; it can differ from
        /// SetpointTemperature in schedule, away and frost-guard modes.
        /// </summary>
        internal double ActualSetpointTemperature { get; private set; }

        internal double? BatteryPercent { get; private set; }

        internal bool? BoilerStatus { get; private set; }

        internal string HoldActivity { get; private set; }

        internal string HoldEndTime { get; private set; }

        internal string HoldState { get; private set; }

        internal NetatmoHomeData HomeData { get; private set; }

        internal bool IsLoaded { get; private set; }

        internal double MeasuredTemperature { get; private set; }

        internal NetatmoModuleData ModuleData { get; private set; }

        /// <summary>
        /// End of the timetable's current period, compared with the hold end to tell a temporary
        /// hold from a hold until a different time.
        /// </summary>
        internal DateTime ScheduleEndTime { get; private set; }

        /// <summary>
        /// Hold end in Unix epoch seconds; 0 means there is no end time.
        /// </summary>
        internal long SetpointEndtime { get; private set; }

        internal string SetpointMode { get; private set; }

        internal double SetpointTemperature { get; private set; }

        internal string[] SupportedHoldActivities { get; private set; }

        public NetatmoEnergyDevice(string moduleId, NetatmoVariable[] variables)
        {
            ModuleId = moduleId;
            Variables = variables;
        }

        /// <summary>
        /// Maps a raw battery reading linearly so that the value stored in max gives 0 and the
        /// value in min gives 100. For an NRV reading of 2700: (2700 - 2200) / (3200 - 2200) * 100
        /// = 50. Unknown module types pass the level through unchanged. Readings outside the span
        /// give results below 0 or above 100.
        /// </summary>
        private int ConvertBatteryLevelToPercent(double batteryLevel)
        {
            double max, min;

            switch (ModuleData.Type)
            {
                case "NRV":
                    max = 2200d;
                    min = 3200d;
                    break;
                case "NATherm1":
                    max = 3000d;
                    min = 4500d;
                    break;
                default:
                    max = 0d;
                    min = 100d;
                    break;
            }

            return (int)Math.Round((batteryLevel - max) / (min - max) * 100d);
        }

        internal long GetDefaultSetpointEndTime()
        {
            // Returns now plus the home's default duration, rounded up to the next 5-minute
            // boundary. 10:02:30 becomes 10:05:00, and a time already on a boundary, such as
            // 10:05:00, moves a full step to 10:10:00. The result is in epoch seconds.
            var roundingInterval = TimeSpan.FromMinutes(5d);
            var targetDateTime = DateTime.UtcNow.AddMinutes(HomeData.DefaultDuration);
            targetDateTime = targetDateTime.AddTicks(roundingInterval.Ticks - targetDateTime.Ticks % roundingInterval.Ticks);
            return (long)UnixTimeConverter.ConvertToEpochSecondsFromUtcTime(targetDateTime);
        }

        internal void InitializeData(NetatmoHomeData homeData, NetatmoModuleData moduleData)
        {
            HomeData = homeData;
            ModuleData = moduleData;
        }

        internal bool IsBoilerStatusChangeExpected()
        {
            // Returns false when the boiler state is unknown or the setpoint equals the measured
            // temperature. It returns true when the boiler is on while the room is already above
            // target, or off while the room is below target.
            if (BoilerStatus.HasValue)
            {
                var status = BoilerStatus.Value;

                if ((ActualSetpointTemperature < MeasuredTemperature && status) ||
                    (ActualSetpointTemperature > MeasuredTemperature && !status))
                {
                    return true;
                }
            }

            return false;
        }

        internal void LoadModuleStatus(JToken json)
        {
            // An unreachable module leaves the previous boiler and battery values untouched.
            if ((bool)json["reachable"])
            {
                BoilerStatus = (bool?)json["boiler_status"];

                // A "full" battery state reports 100 without reading battery_level.
                if ((string)json["battery_state"] == "full")
                {
                    BatteryPercent = 100d;
                }
                else
                {
                    var batteryLevel = (double?)json["battery_level"];

                    if (batteryLevel.HasValue)
                    {
                        BatteryPercent = ConvertBatteryLevelToPercent(batteryLevel.Value);
                    }
                    else
                    {
                        BatteryPercent = null;
                    }
                }
            }
        }

        internal void LoadRoomStatus(JToken json)
        {
            // Only a reachable room sets IsLoaded, which gates both Update and UpdateVariables.
            if ((bool)json["reachable"])
            {
                MeasuredTemperature = (double)json["therm_measured_temperature"];
                SetpointTemperature = (double)json["therm_setpoint_temperature"];
                SetpointMode = (string)json["therm_setpoint_mode"];
                // A missing end time is stored as 0, which Update treats as a hold with no end.
                SetpointEndtime = (long?)json["therm_setpoint_end_time"] ?? 0L;
                SupportedHoldActivities = new[]
                {
                    NetatmoStrings.Away,
                    NetatmoStrings.FrostGuard,
                    NetatmoStrings.Schedule,
                };
                IsLoaded = true;
            }
        }

        /// <summary>
        /// A null temperature keeps the previously loaded setpoint; the mode and end time are
        /// always replaced.
        /// </summary>
        internal void LoadSetpointData(string mode, double? temp, long endTime)
        {
            SetpointMode = mode;

            if (temp.HasValue)
            {
                SetpointTemperature = temp.Value;
            }

            SetpointEndtime = endTime;
        }

        /// <summary>
        /// Returns false with the plain setpoint as the temperature when the zone, the room id or
        /// the zone's entry for this room is missing.
        /// </summary>
        private bool TryGetZoneData(int zoneId, out string name, out double temp)
        {
            var roomId = ModuleData.RoomId;
            // If several zones share the id, the first one wins.
            var z = HomeData.SelectedSchedule.Zones.Where(x => x.Id == zoneId).FirstOrDefault();

            if (z != null && roomId != null)
            {
                // When the zone exists but has no entry for this room, name still carries the zone
                // name even though the method returns false.
                name = z.Name;
                if (!z.RoomTemperatures.TryGetValue(roomId, out temp))
                {
                    temp = SetpointTemperature;
                    return false;
                }
                return true;
            }
            else
            {
                name = string.Empty;
                temp = SetpointTemperature;
                return false;
            }
        }

        internal void Update()
        {
            if (!IsLoaded)
            {
                return;
            }

            // Refreshing against the current UTC time updates both the period end and the period
            // name that the schedule case reads below.
            var timetable = HomeData.SelectedSchedule.Timetable;
            timetable.RefreshCurrent(DateTime.UtcNow);
            ScheduleEndTime = timetable.CurrentPeriodEnd;

            // A hold whose end matches the schedule period end is a TemporaryHold; any other end
            // time is HoldUntil. With no end time, every mode except schedule counts as
            // PermanentHold.
            if (SetpointEndtime > 0L)
            {
                var holdEndDateTime = UnixTimeConverter.ConvertToUtcTime(SetpointEndtime);
                // Formatted as a short time in local time using the current culture.
                HoldEndTime = holdEndDateTime.ToLocalTime().ToString("t");
                HoldState = (holdEndDateTime != ScheduleEndTime) ? "HoldUntil" : "TemporaryHold";
            }
            else
            {
                HoldEndTime = string.Empty;
                HoldState = (SetpointMode != "schedule") ? "PermanentHold" : "NoHold";
            }

            switch (SetpointMode)
            {
                case "schedule":
                    {
                        var timetableName = timetable.CurrentPeriodName;

                        // The current period name is the zone id, so int.Parse throws if it is not
                        // an integer. The return value is ignored: on a miss the fallback values
                        // (the plain setpoint, and an empty or zone name) are used as they are.
                        TryGetZoneData(int.Parse(timetableName), out string newHoldActivity, out double newTemp);

                        ActualSetpointTemperature = newTemp;
                        HoldActivity = newHoldActivity;
                        break;
                    }
                case "away":
                    ActualSetpointTemperature = HomeData.SelectedSchedule.AwayTemp;
                    HoldActivity = NetatmoStrings.Away;
                    break;
                case "hg":
                    ActualSetpointTemperature = HomeData.SelectedSchedule.FrostGuardTemp;
                    HoldActivity = NetatmoStrings.FrostGuard;
                    break;
                case "manual":
                    ActualSetpointTemperature = SetpointTemperature;
                    HoldActivity = NetatmoStrings.ManualBoost;
                    break;
                default:
                    ActualSetpointTemperature = SetpointTemperature;
                    // Unrecognised modes publish their raw mode string as the hold activity.
                    HoldActivity = SetpointMode;
                    break;
            }

            UpdateVariables();
        }

        private void UpdateVariables()
        {
            if (!IsLoaded)
            {
                return;
            }

            // Variables with an unrecognised Attribute are skipped.
            foreach (var variable in Variables)
            {
                switch (variable.Attribute)
                {
                    case "battery_percent":
                        // A null battery percent is passed as null, not as an empty string.
                        variable.SetVariable(BatteryPercent?.ToString());
                        break;
                    case "setpoint_mode":
                        variable.SetVariable(SetpointMode);
                        break;
                    case "boiler_status":
                        // An unknown boiler state leaves the variable's previous value in place.
                        if (BoilerStatus.HasValue)
                        {
                            variable.SetVariable(BoilerStatus.Value ? "true" : "false");
                        }
                        break;
                    case "hold_activity":
                        variable.SetVariable(HoldActivity);
                        break;
                    case "hold_end_time":
                        variable.SetVariable(HoldEndTime);
                        break;
                    case "hold_state":
                        variable.SetVariable(HoldState);
                        break;
                    case "setpoint_temp":
                        // The temperatures are formatted with the current culture and always
                        // labelled C.
                        variable.SetVariable(ActualSetpointTemperature.ToString(), "C");
                        break;
                    case "supported_hold_activities":
                        variable.SetVariable((Array)SupportedHoldActivities);
                        break;
                    case "temperature":
                        variable.SetVariable(MeasuredTemperature.ToString(), "C");
                        break;
                }
            }
        }
    }
}
