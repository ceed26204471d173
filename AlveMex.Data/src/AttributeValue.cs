using System.Linq;

namespace AlveMex.Data
{
    public class AttributeValue
    {

        #region Name
        /// <summary>
        /// State is unknown

        /// </summary>
		
		public const string Unknown = "Unknown";

        #endregion

        #region Name
        /// <summary>
        /// Sensor is on

        /// </summary>
		
		public const string BinarySensorOn = "On";

        #endregion

        #region Name
        /// <summary>
        /// Sensor is off

        /// </summary>
		
		public const string BinarySensorOff = "Off";

        #endregion

        #region Name
        /// <summary>
        /// Device state after button is pushed

        /// </summary>
		
		public const string ButtonPushed = "Pushed";

        #endregion

        #region Name
        /// <summary>
        /// Device state after button goes back to default state

        /// </summary>
		
		public const string ButtonStandby = "Standby";

        #endregion

        #region Name
        /// <summary>
        /// Current state when video stream is on

        /// </summary>
		
		public const string VideoStreamStream = "Stream";

        #endregion

        #region Name
        /// <summary>
        /// User is at home

        /// </summary>
		
		public const string HouseModeHome = "Home";

        #endregion

        #region Name
        /// <summary>
        /// User is away from home

        /// </summary>
		
		public const string HouseModeAway = "Away";

        #endregion

        #region Name
        /// <summary>
        /// User is sleeping

        /// </summary>
		
		public const string HouseModeNight = "Night";

        #endregion

        #region Name
        /// <summary>
        /// User is on vacation

        /// </summary>
		
		public const string HouseModeVacation = "Vacation";

        #endregion

        #region Name
        /// <summary>
        /// The CO monitor is clear of CO

        /// </summary>
		
		public const string CarbonMonoxideClear = "Clear";

        #endregion

        #region Name
        /// <summary>
        /// The CO monitor has detected CO

        /// </summary>
		
		public const string CarbonMonoxideDetected = "Detected";

        #endregion

        #region Name
        /// <summary>
        /// The CO monitor is being tested

        /// </summary>
		
		public const string CarbonMonoxideTested = "Tested";

        #endregion

        #region Name
        /// <summary>
        /// The smoke detector is clear of smoke

        /// </summary>
		
		public const string SmokeClear = "Clear";

        #endregion

        #region Name
        /// <summary>
        /// The smoke detect has detected smoke

        /// </summary>
		
		public const string SmokeDetected = "Detected";

        #endregion

        #region Name
        /// <summary>
        /// The smoke detector is being tested

        /// </summary>
		
		public const string SmokeTested = "Tested";

        #endregion

        #region Name
        /// <summary>
        /// Repeat all tracks in a queue.

        /// </summary>
		
		public const string PlaybackRepeatModeAll = "All";

        #endregion

        #region Name
        /// <summary>
        /// Do not repeat a queue.

        /// </summary>
		
		public const string PlaybackRepeatModeOff = "Off";

        #endregion

        #region Name
        /// <summary>
        /// Repeat a track in a queue.

        /// </summary>
		
		public const string PlaybackRepeatModeOne = "One";

        #endregion

        #region Name
        /// <summary>
        /// Shuffle is off

        /// </summary>
		
		public const string PlaybackShuffleDisabled = "Disabled";

        #endregion

        #region Name
        /// <summary>
        /// Shuffle is on

        /// </summary>
		
		public const string PlaybackShuffleEnabled = "Enabled";

        #endregion

        #region Name
        /// <summary>
        /// Mute is on

        /// </summary>
		
		public const string MuteMuted = "Muted";

        #endregion

        #region Name
        /// <summary>
        /// Mute is off

        /// </summary>
		
		public const string MuteUnmuted = "Unmuted";

        #endregion

        #region Name
        /// <summary>
        /// Both siren and strobe are activated

        /// </summary>
		
		public const string AlarmBoth = "Both";

        #endregion

        #region Name
        /// <summary>
        /// Both siren and strobe are deactivated

        /// </summary>
		
		public const string AlarmOff = "Off";

        #endregion

        #region Name
        /// <summary>
        /// Siren is active and strobe is inactive

        /// </summary>
		
		public const string AlarmSiren = "Siren";

        #endregion

        #region Name
        /// <summary>
        /// Siren is inactive and strobe is active

        /// </summary>
		
		public const string AlarmStrobe = "Strobe";

        #endregion

        #region Name
        /// <summary>
        /// Unit is in motion

        /// </summary>
		
		public const string AccelerationActive = "Active";

        #endregion

        #region Name
        /// <summary>
        /// unit is not in motion

        /// </summary>
		
		public const string AccelerationInactive = "Inactive";

        #endregion

        #region Name
        /// <summary>
        /// Contact switch is closed

        /// </summary>
		
		public const string ContactClosed = "Closed";

        #endregion

        #region Name
        /// <summary>
        /// Contact switch is open

        /// </summary>
		
		public const string ContactOpen = "Open";

        #endregion

        #region Name
        /// <summary>
        /// Lock is locked

        /// </summary>
		
		public const string LockLocked = "Locked";

        #endregion

        #region Name
        /// <summary>
        /// Lock is unlocked

        /// </summary>
		
		public const string LockUnlocked = "Unlocked";

        #endregion

        #region Name
        /// <summary>
        /// Current state is closed

        /// </summary>
		
		public const string DoorClosed = "Closed";

        #endregion

        #region Name
        /// <summary>
        /// Garage door is closing

        /// </summary>
		
		public const string DoorClosing = "Closing";

        #endregion

        #region Name
        /// <summary>
        /// Garage door is open

        /// </summary>
		
		public const string DoorOpen = "Open";

        #endregion

        #region Name
        /// <summary>
        /// Garage is opening

        /// </summary>
		
		public const string DoorOpening = "Opening";

        #endregion

        #region Name
        /// <summary>
        /// Garage door is unknown

        /// </summary>
		
		public const string DoorUnknown = "Unknown";

        #endregion

        #region Name
        /// <summary>
        /// Current state is moving

        /// </summary>
		
		public const string MotionActive = "Active";

        #endregion

        #region Name
        /// <summary>
        /// Current state movement has stopped

        /// </summary>
		
		public const string MotionInactive = "Inactive";

        #endregion

        #region Name
        /// <summary>
        /// Playing is paused

        /// </summary>
		
		public const string PlaybackStatusPause = "Pause";

        #endregion

        #region Name
        /// <summary>
        /// Current state playing

        /// </summary>
		
		public const string PlaybackStatusPlay = "Play";

        #endregion

        #region Name
        /// <summary>
        /// Playing is stopped

        /// </summary>
		
		public const string PlaybackStatusStop = "Stop";

        #endregion

        #region Name
        /// <summary>
        /// Power is coming from an internal battery

        /// </summary>
		
		public const string PowerSourceBattery = "Battery";

        #endregion

        #region Name
        /// <summary>
        /// Power is coming from a DC source

        /// </summary>
		
		public const string PowerSourceDC = "DC";

        #endregion

        #region Name
        /// <summary>
        /// Power is coming from an external source

        /// </summary>
		
		public const string PowerSourceMains = "Mains";

        #endregion

        #region Name
        /// <summary>
        /// Current state is not present

        /// </summary>
		
		public const string PresenceNotPresent = "NotPresent";

        #endregion

        #region Name
        /// <summary>
        /// Current state is present

        /// </summary>
		
		public const string PresencePresent = "Present";

        #endregion

        #region Name
        /// <summary>
        /// Occupied

        /// </summary>
		
		public const string OccupancyOccupied = "Occupied";

        #endregion

        #region Name
        /// <summary>
        /// Unoccupied

        /// </summary>
		
		public const string OccupancyUnoccupied = "Unoccupied";

        #endregion

        #region Name
        /// <summary>
        /// RobotCleaner is returning to charge station

        /// </summary>
		
		public const string RobotCleanerMovementHoming = "Homing";

        #endregion

        #region Name
        /// <summary>
        /// Aspirator is idle

        /// </summary>
		
		public const string RobotCleanerMovementIdle = "Idle";

        #endregion

        #region Name
        /// <summary>
        /// Charging is active

        /// </summary>
		
		public const string RobotCleanerMovementCharging = "Charging";

        #endregion

        #region Name
        /// <summary>
        /// Alarm mode

        /// </summary>
		
		public const string RobotCleanerMovementAlarm = "Alarm";

        #endregion

        #region Name
        /// <summary>
        /// Power off

        /// </summary>
		
		public const string RobotCleanerMovementPowerOff = "PowerOff";

        #endregion

        #region Name
        /// <summary>
        /// Reservation mode

        /// </summary>
		
		public const string RobotCleanerMovementReserve = "Reserve";

        #endregion

        #region Name
        /// <summary>
        /// Point cleaning mode

        /// </summary>
		
		public const string RobotCleanerMovementPoint = "Point";

        #endregion

        #region Name
        /// <summary>
        /// After cleaning is complete

        /// </summary>
		
		public const string RobotCleanerMovementAfter = "After";

        #endregion

        #region Name
        /// <summary>
        /// Robot is actively in cleaning mode

        /// </summary>
		
		public const string RobotCleanerMovementCleaning = "Cleaning";

        #endregion

        #region Name
        /// <summary>
        /// Robot is paused

        /// </summary>
		
		public const string RobotCleanerMovementPause = "Pause";

        #endregion

        #region Name
        /// <summary>
        /// Armed (away)

        /// </summary>
		
		public const string SecuritySystemArmedAway = "ArmedAway";

        #endregion

        #region Name
        /// <summary>
        /// Armed (home)

        /// </summary>
		
		public const string SecuritySystemArmedHome = "ArmedHome";

        #endregion

        #region Name
        /// <summary>
        /// Armed (stay)

        /// </summary>
		
		public const string SecuritySystemArmedStay = "ArmedStay";

        #endregion

        #region Name
        /// <summary>
        /// Armed (night)

        /// </summary>
		
		public const string SecuritySystemArmedNight = "ArmedNight";

        #endregion

        #region Name
        /// <summary>
        /// Disarmed

        /// </summary>
		
		public const string SecuritySystemDisarmed = "Disarmed";

        #endregion

        #region Name
        /// <summary>
        /// Disarmed all

        /// </summary>
		
		public const string SecuritySystemAllDisarmed = "AllDisarmed";

        #endregion

        #region Name
        /// <summary>
        /// Sound detected

        /// </summary>
		
		public const string SoundDetected = "Detected";

        #endregion

        #region Name
        /// <summary>
        /// No sound detected

        /// </summary>
		
		public const string SoundNotDetected = "NotDetected";

        #endregion

        #region Name
        /// <summary>
        /// Switch is off

        /// </summary>
		
		public const string SwitchOff = "Off";

        #endregion

        #region Name
        /// <summary>
        /// Switch is on

        /// </summary>
		
		public const string SwitchOn = "On";

        #endregion

        #region Name
        /// <summary>
        /// Alarm was cleared

        /// </summary>
		
		public const string TemperatureAlarmCleared = "Cleared";

        #endregion

        #region Name
        /// <summary>
        /// Freeze alarm triggered

        /// </summary>
		
		public const string TemperatureAlarmFreeze = "Freeze";

        #endregion

        #region Name
        /// <summary>
        /// Heat alarm triggered

        /// </summary>
		
		public const string TemperatureAlarmHeat = "Heat";

        #endregion

        #region Name
        /// <summary>
        /// Rate of rise alarm triggered

        /// </summary>
		
		public const string TemperatureAlarmRateOfRise = "RateOfRise";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat fan runs only when heating or cooling is active

        /// </summary>
		
		public const string ThermostatFanModeAuto = "Auto";

        #endregion

        #region Name
        /// <summary>
        /// Set the fan to circulate air for a percentage of each hour

        /// </summary>
		
		public const string ThermostatFanModeCirculate = "Circulate";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat fan follows its weekly schedule

        /// </summary>
		
		public const string ThermostatFanModeFollowSchedule = "FollowSchedule";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat fan is on 24/7

        /// </summary>
		
		public const string ThermostatFanModeOn = "On";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat fan is on, with the speed selected automatically between low, medium, and high when heating or cooling is active

        /// </summary>
		
		public const string ThermostatFanModeAutoLow = "AutoLow";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat fan is on, with the speed selected automatically between medium and high when heating or cooling is active

        /// </summary>
		
		public const string ThermostatFanModeAutoMedium = "AutoMedium";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat fan is on, with the speed constantly selected automatically between low, medium, and high when heating or cooling is active

        /// </summary>
		
		public const string ThermostatFanModeAutoHigh = "AutoHigh";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat fan is on low 24/7

        /// </summary>
		
		public const string ThermostatFanModeLow = "Low";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat fan is on medium 24/7

        /// </summary>
		
		public const string ThermostatFanModeMedium = "Medium";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat fan is on high 24/7

        /// </summary>
		
		public const string ThermostatFanModeHigh = "High";

        #endregion

        #region Name
        /// <summary>
        /// Fan is off

        /// </summary>
		
		public const string ThermostatFanModeOff = "Off";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat will automatically follow its weekly schedule

        /// </summary>
		
		public const string ThermostatModeAuto = "Auto";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat has a special mode for energy saving

        /// </summary>
		
		public const string ThermostatModeEco = "Eco";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat will circulate fan air, typically in rotation with heating or cooling cycles

        /// </summary>
		
		public const string ThermostatModeFanOnly = "FanOnly";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat has a special mode for rush hours

        /// </summary>
		
		public const string ThermostatModeRushHour = "RushHour";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat has been manually set to cool

        /// </summary>
		
		public const string ThermostatModeCool = "Cool";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat has been manually set to emergency heat

        /// </summary>
		
		public const string ThermostatModeEmergencyHeat = "EmergencyHeat";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat has been manually set to heat

        /// </summary>
		
		public const string ThermostatModeHeat = "Heat";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat has been manually turned off

        /// </summary>
		
		public const string ThermostatModeOff = "Off";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat is following its schedule

        /// </summary>
		
		public const string ThermostatHoldStateNoHold = "NoHold";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat is temporarily using a different cooling/heating setpoint than what's in its schedule

        /// </summary>
		
		public const string ThermostatHoldStateTemporaryHold = "TemporaryHold";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat is permanently using temporary cooling/heating setpoints

        /// </summary>
		
		public const string ThermostatHoldStatePermanentHold = "PermanentHold";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat is temporarily using a different cooling/heating setpoint until a specified time

        /// </summary>
		
		public const string ThermostatHoldStateHoldUntil = "HoldUntil";

        #endregion

        #region Name
        /// <summary>
        /// Closed

        /// </summary>
		
		public const string ValveClosed = "Closed";

        #endregion

        #region Name
        /// <summary>
        /// Open

        /// </summary>
		
		public const string ValveOpen = "Open";

        #endregion

        #region Name
        /// <summary>
        /// Not wet

        /// </summary>
		
		public const string WaterDry = "Dry";

        #endregion

        #region Name
        /// <summary>
        /// Sensed wet

        /// </summary>
		
		public const string WaterWet = "Wet";

        #endregion

        #region Name
        /// <summary>
        /// Fully closed

        /// </summary>
		
		public const string WindowShadeClosed = "Closed";

        #endregion

        #region Name
        /// <summary>
        /// In process of transitioning to closed

        /// </summary>
		
		public const string WindowShadeClosing = "Closing";

        #endregion

        #region Name
        /// <summary>
        /// Fully open

        /// </summary>
		
		public const string WindowShadeOpen = "Open";

        #endregion

        #region Name
        /// <summary>
        /// In process of transitioning to open

        /// </summary>
		
		public const string WindowShadeOpening = "Opening";

        #endregion

        #region Name
        /// <summary>
        /// Neither open, closed, closing, opening nor paused

        /// </summary>
		
		public const string WindowShadePartiallyOpen = "PartiallyOpen";

        #endregion

        #region Name
        /// <summary>
        /// Command that stops window shade either opening or closing

        /// </summary>
		
		public const string WindowShadeStop = "Stop";

        #endregion

        #region Name
        /// <summary>
        /// Command that pauses the window shade

        /// </summary>
		
		public const string WindowShadePause = "Pause";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat is cooling

        /// </summary>
		
		public const string ThermostatOperatingStateCooling = "Cooling";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat is heating

        /// </summary>
		
		public const string ThermostatOperatingStateHeating = "Heating";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat is idle, neither heating nor cooling

        /// </summary>
		
		public const string ThermostatOperatingStateIdle = "Idle";

        #endregion

        #region Name
        /// <summary>
        /// The thermostat fan is on but not heating or cooling

        /// </summary>
		
		public const string ThermostatOperatingStateFanOnly = "FanOnly";

        #endregion

        #region Name
        /// <summary>
        /// The fan is off.

        /// </summary>
		
		public const string FanSpeedOff = "Off";

        #endregion

        #region Name
        /// <summary>
        /// The fan is at low speed.

        /// </summary>
		
		public const string FanSpeedLow = "Low";

        #endregion

        #region Name
        /// <summary>
        /// The fan is at medium speed.

        /// </summary>
		
		public const string FanSpeedMedium = "Medium";

        #endregion

        #region Name
        /// <summary>
        /// The fan is at high speed.

        /// </summary>
		
		public const string FanSpeedHigh = "High";

        #endregion

        #region Name
        /// <summary>
        /// The weather condition is clear

        /// </summary>
		
		public const string WeatherClear = "Clear";

        #endregion

        #region Name
        /// <summary>
        /// The weather condition is cloudy

        /// </summary>
		
		public const string WeatherCloudy = "Cloudy";

        #endregion

        #region Name
        /// <summary>
        /// The weather condition is fog

        /// </summary>
		
		public const string WeatherFog = "Fog";

        #endregion

        #region Name
        /// <summary>
        /// The weather condition is hail

        /// </summary>
		
		public const string WeatherHail = "Hail";

        #endregion

        #region Name
        /// <summary>
        /// The weather condition is thunder storm

        /// </summary>
		
		public const string WeatherThunderstorm = "Thunderstorm";

        #endregion

        #region Name
        /// <summary>
        /// The weather condition is partly cloudy

        /// </summary>
		
		public const string WeatherPartlyCloudy = "PartlyCloudy";

        #endregion

        #region Name
        /// <summary>
        /// The weather condition is showers

        /// </summary>
		
		public const string WeatherShowers = "Showers";

        #endregion

        #region Name
        /// <summary>
        /// The weather condition is rain

        /// </summary>
		
		public const string WeatherRain = "Rain";

        #endregion

        #region Name
        /// <summary>
        /// The weather condition is snow

        /// </summary>
		
		public const string WeatherSnow = "Snow";

        #endregion

        #region Name
        /// <summary>
        /// The weather condition is rain snow

        /// </summary>
		
		public const string WeatherRainSnow = "RainSnow";

        #endregion

        #region Name
        /// <summary>
        /// The weather condition is sunny

        /// </summary>
		
		public const string WeatherSunny = "Sunny";

        #endregion

        #region Name
        /// <summary>
        /// The weather condition is windy

        /// </summary>
		
		public const string WeatherWindy = "Windy";

        #endregion

        #region Name
        /// <summary>
        /// The weather condition is hazy

        /// </summary>
		
		public const string WeatherHaze = "Haze";

        #endregion

        #region Name
        /// <summary>
        /// The weather condition is exceptional

        /// </summary>
		
		public const string WeatherExceptional = "Exceptional";

        #endregion
    }
}
