namespace AlveMex.Communication
{
    // State names shown for Zipato device values (the remapped outputs of ZipatoVariableGenerator).

    enum SecuritySystemStatus
    {
        Disarmed,
        ArmedHome,
        ArmedAway,
        Environment,
        Maintenance
    }

    enum LockState
    {
        Locked,
        Unlocked
    }

    enum ContactState
    {
        Open,
        Closed
    }

    enum SoundState
    {
        Detected,
        NotDetected
    }

    enum GenericBinaryState
    {
        Active,
        Inactive
    }

    enum ThermostatMode
    {
        Auto,
        Off
    }

    enum SwitchState
    {
        On,
        Off
    }

    enum WindowShadeMode
    {
        Open,
        Closed,
        PartiallyOpen
    }
}
