using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Maps raw device values to the state names shown to the user.
    /// </summary>
    internal class ArloVariableGenerator : BaseVariableGenerator
    {
        protected override RemappedVariable CreateAlarmVariable(Device device) {
            var alarmVariable = new RemappedVariable(new ArloVariable() { Identifier = device.Id, Attribute = ArloAttribute.Alarm });
            // Raw "off"/"on" are lower case and must match exactly; "on" shows as Siren.
            alarmVariable.AddMapping("off", "Off");
            alarmVariable.AddMapping("on", "Siren");
            return alarmVariable;
        }

        protected override BaseDeviceVariable CreateBatteryVariable(Device device) {
            return new ArloVariable() { Identifier = device.Id, Attribute = ArloAttribute.Battery };
        }

        protected override RemappedVariable CreateMotionVariable(Device device) {
            RemappedVariable motionVariable = new RemappedVariable(new ArloVariable() { Identifier = device.Id, Attribute = ArloAttribute.Motion });
            // Motion, sound and light arrive as "true"/"false" strings and are mapped the same
            // way.
            motionVariable.AddMapping("false", "Inactive");
            motionVariable.AddMapping("true", "Active");
            return motionVariable;
        }

        protected override RemappedVariable CreateSoundVariable(Device device) {
            RemappedVariable soundVariable = new RemappedVariable(new ArloVariable() { Identifier = device.Id, Attribute = ArloAttribute.Sound });
            soundVariable.AddMapping("false", "NotDetected");
            soundVariable.AddMapping("true", "Detected");
            return soundVariable;
        }

        protected override RemappedVariable CreateSwitchVariable(Device device) {
            RemappedVariable switchVariable = new RemappedVariable(new ArloVariable() { Identifier = device.Id, Attribute = ArloAttribute.Light });
            switchVariable.AddMapping("false", "Off");
            switchVariable.AddMapping("true", "On");
            return switchVariable;
        }
    }
}
