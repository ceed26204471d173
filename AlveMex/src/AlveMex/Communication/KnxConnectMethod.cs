/*
 * Chooses routing or tunneling for a KNX connection.
 */
namespace AlveMex.Communication
{
    internal enum KnxConnectMethod
    {
        Routing,
        Tunneling
    }
}
