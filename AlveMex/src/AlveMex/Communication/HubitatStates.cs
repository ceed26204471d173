namespace AlveMex.Communication
{
    // State names shown for Hubitat device values (the remapped outputs of HubitatVariableGenerator).

    enum SecuritySystemStates { ArmedAway, ArmingAway, ArmedHome, ArmingHome, ArmedNight, ArmingNight, Disarmed, AllDisarmed }

    enum AccelerationStates { Active, Inactive }

    enum AlarmStates { Off, Siren, Strobe, Both }

    enum CarbonMonoxideDetectorStates { Clear, Detected, Tested }

    enum ContactStates { Open, Closed }

    enum DishwasherJobStates { Airwash, Cooling, Drying, Finish, PreDrain, Prewash, Rinse, Spin, Wash, WrinklePrevent }

    enum DoorStates { Closed, Closing, Open, Opening, Unknown }

    enum DryerJobStates { Cooling, DelayWash, Drying, Finished, None, WeightSensing, WrinklePrevent }

    enum LockStates { Locked, Unlocked }

    enum MachineStates { Pause, Paused, Ready, Run, Running, Stop }

    enum MediaMuteCommands { Mute }

    enum MotionStates { Active, Inactive }

    enum Mutes { Muted, Unmuted }

    enum OvenJobStates { Cleaning, Cooking, Cooling, Draining, Preheat, Ready, Rinsing }

    enum PowerSources { Battery, DC, Mains }

    enum Presences { Present, NotPresent }

    enum SmokeDetectorStates { Clear, Detected, Tested }

    enum SoundStates { Detected, NotDetected }

    enum Switches { On, Off }

    enum ThermostatFanModes { Auto, Circulate, FollowSchedule, On }

    enum ThermostatModes { Auto, Cool, Eco, EmergencyHeat, Heat, Off, RushHour }

    enum ThermostatOperatingStates { Cooling, FanOnly, Heating, Idle }

    enum ValveStates { Open, Closed }

    enum WasherJobStates { Airwash, Cooling, DelayWash, Drying, Finish, None, Prewash, Rinse, Spin, Wash, WeightSensing, WrinklePrevent }

    enum WaterStates { Dry, Wet }

    enum WindowShadeStates { Closed, Closing, Open, Opening, PartiallyOpen, Pause, Stop }
}
