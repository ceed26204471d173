/*
 * Three connector kinds, of which IR is 0 and so the default.
 */
namespace AlveMex.Data
{
    public enum GCConnectorType
    {
        IR,
        Sensor,
        Relay,
    }
}
