/*
 * Builds one controller join variable per device from the device's Id, for the device-kind factory
 * methods that this class overrides from BaseVariableGenerator. Every override starts with
 * CreateCrestronVariable, which splits the Id into a join type and a join number. The two-state
 * kinds then wrap that variable in a RemappedVariable that names its "false" and "true" values.
 * The numeric kinds return the join variable as it is. No state is kept between calls, and every
 * call returns a new object.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Turns a controller device entry into a join-addressed variable; two-state kinds get
    /// false/true mapped to readable state names.
    /// </summary>
    class CrestronVariableGenerator : BaseVariableGenerator
    {
        /// <summary>
        /// Builds the shared join variable used by every override below. For example, the Id
        /// "serial:12" splits into "serial" and "12", which gives JoinType Serial and a JoinNumber
        /// of whatever ConvertToInt returns for "12".
        /// </summary>
        private AlveMex.Data.CrestronControllerVariable CreateCrestronVariable(Device device)
        {
            // Both parts are set only through ParseDeviceInfo's out parameters; neither is read
            // before that call.
            string joinTypeString;
            string joinNumber;
            // Id is expected as "type:number", split on the colon; what happens when the colon is
            // missing depends on ParseDeviceInfo.
            ParseDeviceInfo(device.Id, out joinTypeString, out joinNumber, ':');

            CrestronJoinType joinType;
            // Matching is case-sensitive, so "Analog" or any unknown type falls through to Digital
            // rather than failing.
            switch(joinTypeString)
            {
                case "analog":
                    joinType = CrestronJoinType.Analog;
                    break;
                case "digital":
                    joinType = CrestronJoinType.Digital;
                    break;
                case "serial":
                    joinType = CrestronJoinType.Serial;
                    break;
                default:
                    // An Id of "Analog:3", or one with no type part, lands here and becomes a
                    // Digital join, while its number is still taken from the Id.
                    joinType = CrestronJoinType.Digital;
                    break;
            }

            // A new instance is created on each call, so two devices with the same Id still get
            // separate variable objects.
            AlveMex.Data.CrestronControllerVariable crestronVariable = new AlveMex.Data.CrestronControllerVariable()
            {
                JoinNumber = ConvertToInt(joinNumber),
                JoinType = joinType
            };

            return crestronVariable;
        }

        /// <summary>
        /// Each two-state kind wraps the same join variable and only differs in the names given to
        /// "false" and "true".
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateAccelerationVariable(Device device)
        {
            // The wrapper holds the join variable built for this device, so a remapped variable
            // keeps the same join type and number as the Id gives.
            var variable = new AlveMex.Data.RemappedVariable(CreateCrestronVariable(device));
            // Keys are the lowercase strings "false" and "true"; values in another form will not
            // match these mappings.
            variable.AddMapping("false", "Inactive");
            variable.AddMapping("true", "Active");

            return variable;
        }

        /// <summary>
        /// Carbon monoxide and smoke use the same pair, Clear and Detected. Sound also uses
        /// Detected for true, but its false name is NotDetected.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateCarbonMonoxideVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateCrestronVariable(device));
            variable.AddMapping("false", "Clear");
            variable.AddMapping("true", "Detected");

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateContactVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateCrestronVariable(device));
            // Contact and valve share Closed for false and Open for true; acceleration and motion
            // share Inactive/Active.
            variable.AddMapping("false", "Closed");
            variable.AddMapping("true", "Open");

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateMotionVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateCrestronVariable(device));
            variable.AddMapping("false", "Inactive");
            variable.AddMapping("true", "Active");

            return variable;
        }

        /// <summary>
        /// The state names are single words with no spaces, such as NotPresent, like NotDetected
        /// for sound.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreatePresenceVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateCrestronVariable(device));
            variable.AddMapping("false", "NotPresent");
            variable.AddMapping("true", "Present");

            return variable;
        }

        /// <summary>
        /// A true value from this join is shown as Wet, and false as Dry.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateWaterVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateCrestronVariable(device));
            variable.AddMapping("false", "Dry");
            variable.AddMapping("true", "Wet");

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateSoundVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateCrestronVariable(device));
            variable.AddMapping("false", "NotDetected");
            variable.AddMapping("true", "Detected");

            return variable;
        }

        protected override AlveMex.Data.RemappedVariable CreateSmokeVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateCrestronVariable(device));
            variable.AddMapping("false", "Clear");
            variable.AddMapping("true", "Detected");

            return variable;
        }

        /// <summary>
        /// Switch is the only kind that maps to Off and On.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateCrestronVariable(device));
            variable.AddMapping("false", "Off");
            variable.AddMapping("true", "On");

            return variable;
        }

        /// <summary>
        /// Here true maps to Locked and false to Unlocked, so changing which raw value means
        /// "locked" requires swapping the two mappings, not the join.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateLockVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateCrestronVariable(device));
            variable.AddMapping("false", "Unlocked");
            variable.AddMapping("true", "Locked");

            return variable;
        }

        /// <summary>
        /// Valve repeats the contact pair exactly, so a change to one pair does not carry over to
        /// the other.
        /// </summary>
        protected override AlveMex.Data.RemappedVariable CreateValveVariable(Device device)
        {
            var variable = new AlveMex.Data.RemappedVariable(CreateCrestronVariable(device));
            variable.AddMapping("false", "Closed");
            variable.AddMapping("true", "Open");

            return variable;
        }

        /// <summary>
        /// Numeric readings are returned unmapped, so the raw join value passes straight through.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateIlluminanceVariable(Device device)
        {
            // The returned variable's join type comes only from the Id, so an illuminance Id
            // written as "analog:7" gives an Analog join, while a bare number with no recognised
            // type gives a Digital one.
            return CreateCrestronVariable(device);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreatePowerVariable(Device device)
        {
            return CreateCrestronVariable(device);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateEnergyVariable(Device device)
        {
            return CreateCrestronVariable(device);
        }

        /// <summary>
        /// Battery, like the other numeric kinds, gets no value mapping, so its join type and
        /// number are the only settings taken from the device.
        /// </summary>
        protected override AlveMex.Data.BaseDeviceVariable CreateBatteryVariable(Device device)
        {
            return CreateCrestronVariable(device);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device)
        {
            return CreateCrestronVariable(device);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device)
        {
            return CreateCrestronVariable(device);
        }

        protected override AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device)
        {
            // Humidity is handled the same way as temperature. Any mapping added for a numeric
            // kind would need a RemappedVariable here instead of the plain join variable.
            return CreateCrestronVariable(device);
        }
    }
}
