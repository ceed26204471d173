/*
 * Groups uppercase temperature attribute names as constants: cooling target, heating target,
 * actual temperature and TEMPERATURE_C.
 */
namespace AlveMex.Communication
{
    internal static class ZipatoTemperatureAttributes
    {
        internal const string CoolingTarget = "COOLING_TARGET";
        internal const string HeatingTarget = "HEATING_TARGET";
        internal const string ActualTemp = "ACTUAL_TEMP";
        internal const string TemperatureC = "TEMPERATURE_C";
    }
}
