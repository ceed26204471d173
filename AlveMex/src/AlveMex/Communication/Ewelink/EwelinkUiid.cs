namespace AlveMex.Communication
{
    /// <summary>
    /// Device model number (uiid) of an eWeLink device, as the variables store it.
    /// </summary>
    enum EwelinkUiid
    {
        Socket = 1,
        Socket2 = 2,
        Socket3 = 3,
        Socket4 = 4,
        SocketPower = 5,
        Switch = 6,
        Switch2 = 7,
        Switch3 = 8,
        Switch4 = 9,
        SwitchChange = 14,
        Sensors = 18,
        SledBulb = 22,
        Diffuser = 25,
        PowerDetectionSocket = 32,
        FanLight = 34,
        LedStrip = 59,
        Doors = 102,
        ZigbeeTemperatureHumidity = 1770,
    }
}
