/*
 * Tells Kasa bulbs from plugs, with Unknown as default.
 */
namespace AlveMex.Communication
{
    internal enum KasaDeviceType
    {
        Unknown,
        SmartBulb,
        SmartPlug,
    }
}
