/*
 * Adds schedule and hold handling to a device. LoadSchedule turns JSON daily switchpoints into two
 * minute-offset week schedules, one built from all days and one repeating Saturday, and tags each
 * point through the subclass's GetScheduleTagFromSwitchPoint. Subclass ApplySchedule reads the
 * current tag. GetHoldRequestParams turns a requested hold mode into a mode, a value and a UTC end
 * time. UpdateVariables derives hold state, activity and end time from SystemMode,
 * SystemModeIsPermanent and HoldMode, and passes attributes it does not handle to UpdateVariable.
 */
using System;
using System.Collections.Generic;
using AlveMex.Objects;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication {
    internal abstract class HoneywellTccIntlScheduleDevice : HoneywellTccIntlDevice {
        /// <summary>
        /// When true, local time is treated as UTC plus a fixed 60 minutes in both directions
        /// instead of using the machine's time zone.
        /// </summary>
        private static readonly bool ForceWEuropeStandardTime = false;

        internal string HoldMode { get; set; }
        
        internal DateTime? HoldTimeUntil { get; set; }
        
        protected Schedule Schedule { get; set; }
        
        protected Schedule SaturdaySchedule { get; set; }
        
        internal double? Temperature { get; set; }

        /// <summary>
        /// True after any LoadSchedule call, even with null JSON, because both schedules are always
        /// built there, possibly empty.
        /// </summary>
        public bool IsScheduleLoaded {
            get { return this.Schedule != null && this.SaturdaySchedule != null; }
        }

        public HoneywellTccIntlScheduleDevice(string deviceId)
            : base(deviceId) {
        }
        
        public virtual void ApplyAway() {
        }

        public virtual void ApplyHeatingOff() {
        }

        public virtual void ApplySchedule() {
        }

        /// <summary>
        /// Shortens two mode names for display. For example, "AutoWithEco" gives "Eco", and any
        /// other value, including null, passes through unchanged.
        /// </summary>
        private string ConvertSystemModeToHRString(string value) {
            switch (value) {
                case "AutoWithEco":
                    return "Eco";
                case "HeatingOff":
                    return "Off";
                default:
                    return value;
            }
        }

        protected DateTime ConvertToLocalTime(DateTime utcTime) {
            if (ForceWEuropeStandardTime) {
                return DateTime.SpecifyKind(utcTime.AddMinutes(60), DateTimeKind.Local);
            }
            return utcTime.ToLocalTime();
        }

        protected DateTime ConvertToUtcTime(DateTime localTime) {
            if (ForceWEuropeStandardTime) {
                return DateTime.SpecifyKind(localTime.AddMinutes(-60), DateTimeKind.Utc);
            }
            return localTime.ToUniversalTime();
        }

        /// <summary>
        /// Maps a requested hold mode to the mode, value and UTC end time to send. Only
        /// TemporaryOverride reads HoldTimeUntil, and an unknown mode throws NotSupportedException.
        /// </summary>
        public void GetHoldRequestParams(string requestedMode, object requestedValue, out string mode, out object value, out DateTime? timeUntil) {
            switch (requestedMode) {
                case "FollowSchedule": {
                    mode = "FollowSchedule";
                    value = null;
                    timeUntil = null;
                    break;
                }
                case "PermanentOverride": {
                    mode = "PermanentOverride";
                    value = requestedValue;
                    timeUntil = null;
                    break;
                }
                case "TemporaryOverride": {
                    // A temporary override needs its end time already set on HoldTimeUntil.
                    if (!this.HoldTimeUntil.HasValue) {
                        throw new Exception("Invalid 'ThermostatHoldEndTime'");
                    }
                    mode = "TemporaryOverride";
                    value = requestedValue;
                    timeUntil = this.HoldTimeUntil;
                    break;
                }
                // NextActivity is sent as a temporary override that ends where the current
                // schedule period ends, so it needs LoadSchedule to have run.
                case "NextActivity": {
                    mode = "TemporaryOverride";
                    value = requestedValue;

                    Schedule activeSchedule = this.SystemMode == "DayOff" ? this.SaturdaySchedule : this.Schedule;
                    // The schedules are in local minutes, so the lookup uses local now and the
                    // period end is converted back to UTC.
                    activeSchedule.RefreshCurrent(this.ConvertToLocalTime(DateTime.UtcNow));
                    timeUntil = this.ConvertToUtcTime(activeSchedule.CurrentPeriodEnd);
                    break;
                }
                default: {
                    throw new NotSupportedException();
                }
            }
        }
        
        /// <summary>
        /// These are the schedule-following modes. Away, HeatingOff, Off, Custom and null return
        /// false, which UpdateVariables reports as PermanentOverride.
        /// </summary>
        public bool IsScheduleMode() {
            switch (this.SystemMode) {
                case "Auto":
                case "Cool":
                case "Heat":
                case "AutoChangeover":
                case "AutoWithEco":
                case "AutoWithReset":
                case "DayOff":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Each switchpoint gets a minute offset from Monday 00:00, calculated as day offset plus
        /// hours*60 plus minutes. For example, Wednesday "06:30" gives 2880 + 390 = 3270 and the
        /// name "p3270".
        /// </summary>
        public void LoadSchedule(JObject json) {
            JArray saturdaySwitchpoints = null;
            
            var dailySwitchpointsList = new List<SchedulePeriod>();
            const int minutesPerDay = 1440;

            var dailySchedules = json?["dailySchedules"] as JArray;
            if (dailySchedules != null) {
                foreach (JToken dailySchedule in dailySchedules) {
                    string dayOfWeek = (string)dailySchedule["dayOfWeek"];
                    var switchpoints = dailySchedule["switchpoints"] as JArray;
                    if (switchpoints != null) {
                        // If Saturday appears more than once, the last entry that has switchpoints
                        // is the one used for the DayOff schedule.
                        if (dayOfWeek == "Saturday") {
                            saturdaySwitchpoints = switchpoints;
                        }

                        int offset;
                        switch (dayOfWeek) {
                            case "Monday":
                                offset = 0;
                                break;
                            case "Tuesday":
                                offset = 1440;
                                break;
                            case "Wednesday":
                                offset = 2880;
                                break;
                            case "Thursday":
                                offset = 4320;
                                break;
                            case "Friday":
                                offset = 5760;
                                break;
                            case "Saturday":
                                offset = 7200;
                                break;
                            case "Sunday":
                                offset = 8640;
                                break;
                            // Unrecognised day names are placed on Monday.
                            default:
                                offset = 0;
                                break;
                        }

                        foreach (JObject switchpoint in switchpoints) {
                            string[] data = ((string)switchpoint["timeOfDay"])?.Split(':');
                            // Times with fewer than two colon-separated parts, or with non-integer
                            // hours or minutes, are skipped without error; extra parts such as
                            // seconds are ignored.
                            if (data != null && data.Length >= 2) {
                                int hours;
                                int minutes;
                                if (int.TryParse(data[0], out hours) && int.TryParse(data[1], out minutes)) {
                                    int mOffset = offset + (hours * 60) + minutes;

                                    dailySwitchpointsList.Add(new SchedulePeriod() {
                                        Name = $"p{mOffset}",
                                        MOffset = mOffset,
                                        Tag = this.GetScheduleTagFromSwitchPoint(switchpoint)
                                    });
                                }
                            }
                        }
                    }
                }
            }
            
            // The week schedule starts on Monday to match the offsets above; without usable JSON
            // it is empty but not null.
            this.Schedule = new Schedule(dailySwitchpointsList, DayOfWeek.Monday);

            var saturdaySwitchpointsList = new List<SchedulePeriod>();
            // The Saturday switchpoints are copied onto all seven days, so DayOff follows
            // Saturday's pattern every day. For example, Saturday "08:00" gives offsets 480, 1920
            // and so on up to 9120.
            if (saturdaySwitchpoints != null) {
                for (int i = 0; i <= 6; i++) {
                    foreach (JObject switchpoint in saturdaySwitchpoints) {
                        string[] data = ((string)switchpoint["timeOfDay"])?.Split(':');
                        if (data != null && data.Length >= 2) {
                            int hours;
                            int minutes;
                            if (int.TryParse(data[0], out hours) && int.TryParse(data[1], out minutes)) {
                                int mOffset = i * minutesPerDay + (hours * 60) + minutes;
                                saturdaySwitchpointsList.Add(new SchedulePeriod() {
                                    Name = $"p{mOffset}",
                                    MOffset = mOffset,
                                    Tag = this.GetScheduleTagFromSwitchPoint(switchpoint)
                                });
                            }
                        }
                    }
                }
            }
            
            this.SaturdaySchedule = new Schedule(saturdaySwitchpointsList, DayOfWeek.Monday);
        }

        /// <summary>
        /// Rounds to one decimal using the default to-even midpoint rule and formats with the
        /// current culture. For example, 21.25 gives "21.2", and null gives null.
        /// </summary>
        protected string RoundTemperature(double? temperature) {
            return temperature.HasValue ? (Math.Round(temperature.Value, 1)).ToString() : null;
        }
        
        public override void UpdateVariables() {
            string thermostatMode;
            DateTime? holdUntil;
            string holdState;
            
            // A system mode explicitly marked non-permanent takes priority. Otherwise a set mode
            // counts as following the schedule or as a permanent override according to
            // IsScheduleMode, and a missing mode is Unknown.
            if (this.SystemModeIsPermanent.HasValue && !this.SystemModeIsPermanent.Value) {
                holdState = "TemporaryOverride";
            }
            else if (!string.IsNullOrEmpty(this.SystemMode)) {
                holdState = this.IsScheduleMode() ? "FollowSchedule" : "PermanentOverride";
            }
            else {
                holdState = "Unknown";
            }
            
            // Away and off modes report the system mode itself and its end time, ignoring any hold
            // on this object.
            switch (this.SystemMode) {
                case "Away":
                case "HeatingOff":
                case "Off": {
                    thermostatMode = this.SystemMode;
                    holdUntil = this.SystemModeTimeUntil;
                    break;
                }
                default: {
                    switch (this.HoldMode) {
                        case "FollowSchedule": {
                            thermostatMode = this.SystemMode;
                            holdUntil = this.SystemModeTimeUntil;
                            break;
                        }
                        // An override replaces the system-derived hold state and shows as Manual
                        // activity. For example, SystemMode "Auto" with HoldMode
                        // "TemporaryOverride" gives activity "Manual", state "TemporaryOverride",
                        // and HoldTimeUntil as the end time.
                        case "PermanentOverride": {
                            thermostatMode = "Manual";
                            holdState = this.HoldMode;
                            holdUntil = null;
                            break;
                        }
                        case "TemporaryOverride": {
                            thermostatMode = "Manual";
                            holdState = this.HoldMode;
                            holdUntil = this.HoldTimeUntil;
                            break;
                        }
                        // An unrecognised or null HoldMode makes both activity and state Unknown,
                        // even when the system mode was known.
                        default: {
                            thermostatMode = "Unknown";
                            holdState = "Unknown";
                            holdUntil = null;
                            break;
                        }
                    }
                    break;
                }
            }
            
            foreach (var variable in this.Variables) {
                switch (variable.Attribute) {
                    case "temperature": {
                        variable.SetVariable(this.RoundTemperature(this.Temperature), "C");
                        break;
                    }
                    case "holdState": {
                        variable.SetVariable(holdState);
                        break;
                    }
                    case "holdEndTime": {
                        if (holdUntil != null) {
                            // The end time is held as UTC and shown as local time in the current
                            // culture's short "t" pattern; with no end time the variable is
                            // cleared.
                            string endTime = ConvertToLocalTime(holdUntil.Value).ToString("t");
                            variable.SetVariable(endTime);
                        }
                        else {
                            variable.ResetVariable();
                        }
                        break;
                    }
                    case "holdActivity": {
                        variable.SetVariable(this.ConvertSystemModeToHRString(thermostatMode));
                        break;
                    }
                    // Attributes not handled here, such as setpoints or dhwState, are passed to
                    // the subclass.
                    default: {
                        this.UpdateVariable(variable);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// By default the attribute is ignored.
        /// </summary>
        protected virtual void UpdateVariable(HoneywellTccIntlVariable variable) {
        }

        /// <summary>
        /// Returns the object stored as each period's tag, which the subclass reads back in
        /// ApplySchedule.
        /// </summary>
        protected abstract object GetScheduleTagFromSwitchPoint(JObject switchpoint);
    }
}
