/*
 * Represents a heating or cooling zone whose setpoints come from its weekly schedule. Each
 * switchpoint is stored as a tag holding heat and cool setpoints, ApplySchedule copies the current
 * one onto HeatSetpoint and CoolSetpoint, and UpdateVariable publishes both rounded, with unit
 * "C". Away and heating-off replace only the heat setpoint, with fixed values.
 */
using System;
using AlveMex.Objects;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication {
    internal class HoneywellTccIntlZone : HoneywellTccIntlScheduleDevice {
        internal string ZoneId {
            get { return this.ObjectId; }
        }
        
        internal double? HeatSetpoint { get; set; }
        
        internal double? CoolSetpoint { get; set; }
        
        public HoneywellTccIntlZone(string deviceId)
            : base(deviceId) {
        }
        
        public override void ApplyAway() {
            // Only the heat setpoint changes; CoolSetpoint keeps its last value.
            this.HeatSetpoint = 15;
        }

        public override void ApplyHeatingOff() {
            this.HeatSetpoint = 5;
        }

        public override void ApplySchedule() {
            // An overridden zone keeps its current setpoints.
            if (this.HoldMode != "FollowSchedule") {
                return;
            }

            var localTime = this.ConvertToLocalTime(DateTime.UtcNow);
            // DayOff reads the Saturday schedule, which repeats on every day; either schedule must
            // be loaded first.
            if (this.SystemMode == "DayOff") {
                var switchpoint = this.GetSwitchpoint(this.SaturdaySchedule, localTime);
                this.CoolSetpoint = switchpoint.CoolSetpoint;
                this.HeatSetpoint = switchpoint.HeatSetpoint;
            }
            else {
                var switchpoint = this.GetSwitchpoint(this.Schedule, localTime);
                this.CoolSetpoint = switchpoint.CoolSetpoint;
                this.HeatSetpoint = switchpoint.HeatSetpoint;
            }
        }
        
        protected override object GetScheduleTagFromSwitchPoint(JObject switchpoint) {
            // A missing setpoint field becomes null and is then published as a null value.
            return new HoneywellTccIntlZoneSwitchpoint {
                CoolSetpoint = (double?)switchpoint["coolSetpoint"],
                HeatSetpoint = (double?)switchpoint["heatSetpoint"]
            };
        }
        
        private HoneywellTccIntlZoneSwitchpoint GetSwitchpoint(AlveMex.Objects.Schedule schedule, DateTime dateTime) {
            schedule.RefreshCurrent(dateTime);
            // A null tag, or a tag of another type, throws instead of changing the setpoints.
            if (!(schedule.CurrentPeriodTag is HoneywellTccIntlZoneSwitchpoint switchpoint)) {
                throw new Exception("Null 'HoneywellTccIntlZoneSwitchpoint'");
            }
            return switchpoint;
        }
        
        protected override void UpdateVariable(HoneywellTccIntlVariable variable) {
            switch (variable.Attribute) {
                case "coolingSetpoint": {
                    variable.SetVariable(this.RoundTemperature(this.CoolSetpoint), "C");
                    break;
                }
                case "heatingSetpoint": {
                    variable.SetVariable(this.RoundTemperature(this.HeatSetpoint), "C");
                    break;
                }
            }
        }
    }
}
