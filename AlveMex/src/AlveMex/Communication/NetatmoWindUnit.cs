/*
 * Chooses the Netatmo wind unit; kph is first and the default.
 */
namespace AlveMex.Communication
{
    internal enum NetatmoWindUnit
    {
        kph,
        mph,
        ms,
        beaufort,
        knot
    }
}
