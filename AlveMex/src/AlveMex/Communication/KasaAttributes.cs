/*
 * Holds the Kasa attribute names as string constants.
 */
namespace AlveMex.Communication
{
    internal static class KasaAttributes
    {
        internal const string Brightness = "brightness";
        internal const string Color = "color";
        internal const string ColorTemp = "color_temp";
        internal const string OnOff = "on_off";
    }
}
