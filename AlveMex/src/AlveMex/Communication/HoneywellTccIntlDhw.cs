/*
 * Represents a hot-water object whose state comes from its loaded weekly schedule. LoadSchedule
 * stores each switchpoint's dhwState string as the period tag, ApplySchedule reads the current tag
 * into DhwState, and UpdateVariable publishes it under the dhwState attribute.
 */
using AlveMex.Objects;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication {
    internal class HoneywellTccIntlDhw : HoneywellTccIntlScheduleDevice {
        internal string DhwId {
            get { return this.ObjectId; }
        }
        
        internal string DhwState { get; set; }

        public HoneywellTccIntlDhw(string deviceId)
            : base(deviceId) {
        }
        
        public override void ApplyAway() {
        }

        public override void ApplyHeatingOff() {
            this.DhwState = "Off";
        }

        public override void ApplySchedule() {
            // Only schedule-following objects take their state from the schedule; an override
            // keeps whatever DhwState was already set.
            if (this.HoldMode != "FollowSchedule") {
                return;
            }
            
            var localTime = this.ConvertToLocalTime(System.DateTime.UtcNow);
            // DayOff uses the Saturday pattern repeated on every day, so LoadSchedule must have
            // run first.
            if (this.SystemMode == "DayOff") {
                this.DhwState = this.GetDhwState(this.SaturdaySchedule, localTime);
            }
            else {
                this.DhwState = this.GetDhwState(this.Schedule, localTime);
            }
        }

        private string GetDhwState(AlveMex.Objects.Schedule schedule, System.DateTime dateTime) {
            schedule.RefreshCurrent(dateTime);
            // The tag is null when a switchpoint had no dhwState, and that is raised as an
            // exception instead of being published.
            if (!(schedule.CurrentPeriodTag is string dhwState)) {
                throw new System.Exception("Null 'DhwState'");
            }
            return dhwState;
        }
        
        protected override object GetScheduleTagFromSwitchPoint(JObject switchpoint) {
            return (string)switchpoint["dhwState"];
        }
        
        protected override void UpdateVariable(HoneywellTccIntlVariable variable) {
            if (variable.Attribute == "dhwState") {
                variable.SetVariable(this.DhwState);
            }
        }
    }
}
