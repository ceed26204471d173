/*
 * Builds the device variables requested by the BaseVariableGenerator overrides, each reading one
 * ArloAttribute of the device's Id. Alarm, motion, sound and switch wrap that variable in a
 * RemappedVariable whose AddMapping calls turn raw strings into display states. Battery returns
 * the raw variable with no mapping.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Maps raw device values to the state names shown to the user.
    /// </summary>
    internal class ArloVariableGenerator : BaseVariableGenerator
    {
        protected override AlveMex.Data.RemappedVariable CreateAlarmVariable(Device device) {
            var alarmVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.ArloVariable() { Identifier = device.Id, Attribute = ArloAttribute.siren_state });
            // Raw "off"/"on" are lower case and must match exactly; "on" shows as Siren.
            alarmVariable.AddMapping("off", "Off");
            alarmVariable.AddMapping("on", "Siren");
            return alarmVariable;
        }

        /// <summary>
        /// The return type is the base variable type, not RemappedVariable, so the raw
        /// battery_level value is passed on with no mapping.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateBatteryVariable(Device device) {
            return new AlveMex.Data.ArloVariable() { Identifier = device.Id, Attribute = ArloAttribute.battery_level };
        }

        protected override AlveMex.Data.RemappedVariable CreateMotionVariable(Device device) {
            AlveMex.Data.RemappedVariable motionVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.ArloVariable() { Identifier = device.Id, Attribute = ArloAttribute.motion_detected });
            // Motion, sound and light arrive as "true"/"false" strings and are mapped the same
            // way.
            motionVariable.AddMapping("false", "Inactive");
            motionVariable.AddMapping("true", "Active");
            return motionVariable;
        }

        protected override AlveMex.Data.RemappedVariable CreateSoundVariable(Device device) {
            // The audio_detected attribute uses the same "true"/"false" raw strings as motion,
            // mapped here to Detected and NotDetected.
            AlveMex.Data.RemappedVariable soundVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.ArloVariable() { Identifier = device.Id, Attribute = ArloAttribute.audio_detected });
            soundVariable.AddMapping("false", "NotDetected");
            soundVariable.AddMapping("true", "Detected");
            return soundVariable;
        }

        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device) {
            // The switch reflects the is_streaming attribute, so "true" (streaming) shows as On
            // and "false" as Off.
            AlveMex.Data.RemappedVariable switchVariable = new AlveMex.Data.RemappedVariable(new AlveMex.Data.ArloVariable() { Identifier = device.Id, Attribute = ArloAttribute.is_streaming });
            switchVariable.AddMapping("false", "Off");
            switchVariable.AddMapping("true", "On");
            return switchVariable;
        }
    }
}
