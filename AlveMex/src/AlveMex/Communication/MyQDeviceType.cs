/*
 * Names MyQ device types; none is first and so the default.
 */
namespace AlveMex.Communication
{
    internal enum MyQDeviceType
    {
        none,
        garage,
        light,
    }
}
