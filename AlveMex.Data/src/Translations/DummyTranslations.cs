using System.Collections.Generic;

namespace AlveMex.Data.Translations
{
    /// <summary>
    /// This class has been created soley to force the build system to 
    /// include translation keys that would otherwise be stripped out 
    /// by ILinker or Crossgen since they are used dynamically. 
    /// </summary>
    class DummyTranslations
    {
        /// <summary>
        /// Each dynamically used key must appear here as a literal to survive stripping.
        /// </summary>
        internal static Dictionary<string, string> GetTranslations()
        {
            // Every value is empty; only the keys matter. A duplicate key would throw
            // ArgumentException when this initializer runs.
            return new Dictionary<string, string>()
            {
                { "About this app",""},
{ "Add a device", "" },{ "Auto", "" },{ "Auto Changeover", "" },{ "Away", "" },{ "Climate", "" },{ "Close", "" },{ "Color", "" },{ "Cool", "" },{ "Dark", "" },{ "Devices", "" },{ "Donate", "" },{ "Doors", "" },{ "Down", "" },
{ "Fan", "" },{ "Frost-Guard", "" },{ "Garage", "" },{ "Heat", "" },{ "Humidity", "" },{ "Light", "" },{ "Lights", "" },{ "Lock", "" },{ "Manual", "" },{ "Minutes", "" },{ "Mode", "" },{ "More", "" },{ "Off", "" },{ "On", "" },{ "Open", "" },
{ "Privacy Statement", "" },{ "Rate this app", "" },{ "Scenes", "" },{ "Schedule", "" },{ "Security", "" },{ "Setpoint", "" },{ "Settings", "" },{ "Shades", "" },{ "State", "" },{ "Stop", "" },{ "Temperature", "" },{ "Unlock", "" },
{ "Up", "" },{ "Whites", "" },{ "Eco", "" },{ "Night", "" },{ "Comfort", "" },{ "Comfort+", "" }            };
        }
    }
}
