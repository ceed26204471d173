/*
 * Enumerates TV power states; Unknown is first, so it is the default.
 */
namespace AlveMex.Communication
{
    internal enum WebOSTVState
    {
        Unknown,
        Active,
        ActiveStandby,
        Suspend
    }
}
