/*
 * Tells the two Honeywell TCC setpoint kinds, heating and cooling, apart.
 */
namespace AlveMex.Communication
{
    internal enum HoneywellTccSetpointType
    {
        Heat,
        Cool,
    }
}
