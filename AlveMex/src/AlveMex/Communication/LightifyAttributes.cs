/*
 * Holds the Lightify attribute names as string constants, which C# inlines into every caller at
 * compile time.
 */
namespace AlveMex.Communication
{
    internal class LightifyAttributes
    {
        public const string colorTemperature = "colorTemperature";

        public const string color = "color";

        public const string brightness = "brightness";

        public const string onOff = "onOff";

        public const string online = "online";

        public const string scene = "scene";

        public const string supportedScenes = "supportedScenes";
    }
}
