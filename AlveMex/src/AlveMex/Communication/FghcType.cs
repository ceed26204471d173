/*
 * Numbers the kinds of entity, from users and controllers to sensors, switches and detectors, with
 * sequential codes 0 through 30, not bit flags, so one value names one kind.
 */
namespace AlveMex.Communication
{
    enum FghcType
    {
        /// <summary>
        /// Zero is the enum's default, so an unset field reads as unknown.
        /// </summary>
        unknown = 0,
        user = 1,
        controller = 2,
        device = 3,
        binarySensor = 4,
        binarySwitch = 5,
        multilevelSwitch = 6,
        colorController = 7,
        rollerShutter = 8,
        barrier = 9,
        doorLock = 10,
        temperatureSensor = 11,
        humiditySensor = 12,
        lightSensor = 13,
        doorWindowSensor = 14,
        motionSensor = 15,
        floodSensor = 16,
        setPoint = 17,
        hvacSystem = 18,
        operatingMode = 19,
        fanMode = 20,
        weather = 21,
        accelerometer = 22,
        seismometer = 23,
        heatDetector = 24,
        smokeSensor = 25,
        multimedia = 26,
        remoteController = 27,
        virtualDevice = 28,
        coDetector = 29,
        windSensor = 30
    }
}
