/*
 * A connection method choice where Routing is 0 and so the default.
 */
namespace AlveMex.Data
{
    public enum KnxConnectMethod
    {
        Routing,
        Tunneling,
    }
}
