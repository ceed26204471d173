namespace AlveMex.Communication
{
    // https://www.home-assistant.io/components/climate.ecobee/
    class EcobeeAttributes
    {
        // Desired thermostat temperature. Represents upper bounds when in 'Heat Mode.'
        public const string CoolingSetpoint = "cooling_setpoint";

        // Desired thermostat temperature. Represents lower bounds when in 'Heat Mode.'      
        public const string HeatingSetpoint = "heating_setpoint";

        // Currently set fan mode.      
        public const string FanMode = "fan_mode";

        // Current HVAC operation mode. May not match what's displayed on the thermostat if hold_mode is active.      
        public const string HvacMode = "hvac_mode";

        // The current temperature as reported by the thermostat.      
        public const string Temperature = "temperature";

        // The current humidity level as reported by the thermostat's internal humidity sensor. Not supported on all models.      
        public const string Humidity = "humidity";

        // If a hold is set, determines when it is scheduled to be lifted.      
        public const string HoldEndTime = "hold_end_time";

        // If a hold is set, which preset it is set to follow.      
        public const string HoldActivity = "hold_activity";

        // Available preset modes.      
        public const string HoldActivities = "hold_activities";

        // State of current active hold. Options include hold, vacation, and temporaryHold.      
        public const string HoldState = "hold_state";

        // Denotes if equipment is currently actively heating or cooling the space. For instance, thermostat may have HVAC mode of heat_cool but is not currently actively heating or cooling because the temperature is within the threshold. 
        public const string OperatingState = "operating_state";

        // Indicates if motion has been detected in the current space. 
        public const string Occupancy = "occupancy";
    }
}
