/*
 * Holds one device's descriptive data: type strings, name, flags, a property bag, attributes,
 * tags, handlers and child devices. ResolveCategory sets Category by matching strings against a
 * fixed table in GetDeviceType. It tries the type string first and falls back to the interfaces
 * string only when the type gives Unknown.
 */
using System.Collections.Generic;

internal sealed class FibaroDevice
{
    /// <summary>
    /// Only Children and Properties are created here; Attributes, Tags and Handlers stay null until
    /// a caller assigns them, and BaseType, Name and Description likewise.
    /// </summary>
    public FibaroDevice(string type)
    {
        this.Type = type;
        this.Children = new List<FibaroDevice>();
        this.Properties = new Dictionary<string, object>();
    }

    public string Type { get; set; }
    
    public string BaseType { get; set; }

    public string Name { get; set; }

    public string Description { get; set; }

    public AlveMexDeviceType Category { get; set; }

    public bool IsEnabled { get; set; }

    public bool IsReadOnly { get; set; }

    /// <summary>
    /// With no setter, the dictionary made in the constructor is the only one this device ever has;
    /// callers fill it in place.
    /// </summary>
    public Dictionary<string, object> Properties { get; }

    public Dictionary<string, string> Attributes { get; set; }

    /// <summary>
    /// Children has a setter, so the list made in the constructor can be swapped out or set to
    /// null.
    /// </summary>
    public List<FibaroDevice> Children { get; set; }

    public string[] Tags { get; set; }

    public Dictionary<string, DeviceHandler> Handlers { get; set; }

    /// <summary>
    /// Returns true for every device, whatever its Type or Category.
    /// </summary>
    public bool IsSupported
    {
        get { return true; }
    }

    /// <summary>
    /// Example: type "com.fibaro.FGD212" gives Dimmer at once. Type "x" with interfaces
    /// "com.fibaro.doorLock" gives Unknown first, then DoorLock. If both miss, Category becomes
    /// Unknown. Interfaces is compared as one whole string, so it matches only when it equals a
    /// single label exactly.
    /// </summary>
    public void ResolveCategory(string type, string interfaces)
    {
        // The type string and interfaces go through the same table, so both are judged by the same
        // rules.
        var deviceType = GetDeviceType(type);
        if (deviceType == AlveMexDeviceType.Unknown)
        {
            deviceType = GetDeviceType(interfaces);
        }
        
        this.Category = deviceType;
    }

    /// <summary>
    /// Matching is exact and case-sensitive, so "com.fibaro.Dimmer" or extra whitespace falls
    /// through to Unknown; a null string matches no case and also yields Unknown.
    /// </summary>
    private AlveMexDeviceType GetDeviceType(string type)
    {
        switch (type)
        {
            // These three map to Scene, not to a switch or light category.
            case "com.fibaro.binarySwitch":
            case "com.fibaro.FGWP101":
            case "com.fibaro.FGWP102":
                return AlveMexDeviceType.Scene;

            case "com.fibaro.multilevelSwitch":
            case "com.fibaro.FGD212":
                return AlveMexDeviceType.Dimmer;

            case "com.fibaro.colorController":
            case "com.fibaro.FGRGBW441M":
                return AlveMexDeviceType.ColorLight;

            // Six different strings all map to Shutter, so adding another shutter variant means
            // adding one more case label here.
            case "com.fibaro.FGR221":
            case "com.fibaro.FGRM222":
            case "com.fibaro.FGWR111":
            case "com.fibaro.FGR":
            case "com.fibaro.rollerShutter":
            case "com.fibaro.baseShutter":
                return AlveMexDeviceType.Shutter;

            case "com.fibaro.barrier":
                return AlveMexDeviceType.GarageDoor;

            case "com.fibaro.doorLock":
                return AlveMexDeviceType.DoorLock;

            case "com.fibaro.temperatureSensor":
                return AlveMexDeviceType.TemperatureSensor;

            case "com.fibaro.humiditySensor":
                return AlveMexDeviceType.HumiditySensor;

            case "com.fibaro.lightSensor":
                return AlveMexDeviceType.LightSensor;

            case "com.fibaro.doorSensor":
            case "com.fibaro.doorWindowSensor":
                return AlveMexDeviceType.DoorWindowSensor;

            case "com.fibaro.motionSensor":
            case "com.fibaro.FGMS001v2":
            case "com.fibaro.FGMS001":
            case "com.fibaro.FGBHMS001":
                return AlveMexDeviceType.MotionSensor;

            case "com.fibaro.floodSensor":
                return AlveMexDeviceType.FloodSensor;

            case "com.fibaro.thermostatDanfoss":
            case "com.fibaro.hvacSystem":
                return AlveMexDeviceType.Thermostat;

            case "com.fibaro.setPoint":
                return AlveMexDeviceType.SetPoint;

            case "com.fibaro.operatingMode":
                return AlveMexDeviceType.OperatingMode;

            case "com.fibaro.fanMode":
                return AlveMexDeviceType.FanMode;

            // Besides the "com.fibaro." names, the plain labels "HC_user" and "virtual_device" are
            // also matched.
            case "com.fibaro.voipUser":
            case "HC_user":
                return AlveMexDeviceType.User;

            case "com.fibaro.zwavePrimaryController":
                return AlveMexDeviceType.ZWavePrimaryController;

            case "com.fibaro.device":
            case "com.fibaro.zwaveDevice":
                return AlveMexDeviceType.ZWaveDevice;

            case "com.fibaro.weather":
            case "com.fibaro.yrWeather":
            case "com.fibaro.yahooWeather":
                return AlveMexDeviceType.Weather;

            case "com.fibaro.accelerometer":
                return AlveMexDeviceType.Accelerometer;

            case "com.fibaro.heatDetector":
                return AlveMexDeviceType.HeatDetector;

            case "com.fibaro.seismometer":
                return AlveMexDeviceType.Seismometer;

            case "com.fibaro.smokeSensor":
            case "com.fibaro.FGSS001":
                return AlveMexDeviceType.SmokeSensor;

            case "com.fibaro.multimedia":
                return AlveMexDeviceType.Multimedia;

            case "com.fibaro.remoteController":
                return AlveMexDeviceType.RemoteController;

            case "virtual_device":
                return AlveMexDeviceType.VirtualDevice;

            case "com.fibaro.windSensor":
                return AlveMexDeviceType.WindSensor;

            case "com.fibaro.FGCD001":
            case "com.fibaro.coDetector":
                return AlveMexDeviceType.CoDetector;

            case "com.fibaro.binarySensor":
                return AlveMexDeviceType.GenericBinarySensor;
        }

        // Unknown is the signal ResolveCategory uses to retry with the interfaces string.
        return AlveMexDeviceType.Unknown;
    }
}
