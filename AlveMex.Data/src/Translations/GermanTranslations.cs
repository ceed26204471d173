/*
 * Supplies the German string table: each key is the English text a caller passes to
 * Translations.Get, and each value is what that call returns once the culture's language code is
 * de. Keys absent here, or a lookup done before Initialize, fall back to the English text itself.
 */
using System.Collections.Generic;

namespace AlveMex.Data.Translations
{
    internal class GermanTranslations
    {
        /// <summary>
        /// Returns a freshly built dictionary each time, so Initialize replaces rather than shares
        /// the table when it runs again.
        /// </summary>
        internal static Dictionary<string, string> GetTranslations()
        {
            // Entries go in through Add, so adding a key twice would make this call throw
            // ArgumentException. Lookups are exact and case-sensitive, so "open" or "OPEN" would
            // not find the Open entry and would come back untranslated. Several values, such as
            // Auto, Garage and Manual Boost, are the same as their keys, so those texts look
            // unchanged after translation.
            return new Dictionary<string, string>
            {
                { "About this app", "Info zu dieser App" },
                { "Add a device", "Gerät hinzufügen" },
                { "Auto", "Auto" },
                { "Auto Changeover", "Auto-Wechsel" },
                { "Climate", "Klima" },
                { "Color", "Farben" },
                { "Cool", "Kühlen" },
                { "Cooling", "Kühlung" },
                { "Dark", "Dunkel" },
                { "Devices", "Geräte" },
                { "Donate", "Spenden" },
                { "Doors", "Türen" },
                { "Down", "Nach unten" },
                { "Fan", "Ventilator" },
                { "Fans", "Ventilatoren" },
                { "Garage", "Garage" },
                { "Heat", "Heizen" },
                { "Heating", "Heizung" },
                { "Humidity", "Luftfeuchtigkeit" },
                { "Light", "Hell" },
                { "Lights", "Lampen" },
                { "Lock", "Abschließen" },
                { "Manual", "Manuell" },
                { "Minutes", "Protokoll" },
                { "Mode", "Modus" },
                { "More", "Mehr" },
                { "Off", "Aus" },
                { "On", "Auf" },
                { "Privacy Statement", "Datenschutzbestimmungen" },
                { "Rate this app", "Diese App bewerten" },
                { "Scenes", "Szenen" },
                { "Security", "Sicherheit" },
                { "Setpoint", "Sollwert" },
                { "Settings", "Einstellungen" },
                { "Shades", "Rollläden" },
                { "State", "Status" },
                { "Stop", "Stopp" },
                { "Temperature", "Temperatur" },
                { "Unlock", "Aufschließen" },
                { "Up", "Nach oben" },
                { "Whites", "Weiß" },
                { "Open", "Öffnen" },
                { "Opening", "Wird geöffnet" },
                { "Opened", "Geöffnet" },
                { "Close", "Schließen" },
                { "Closing", "Wird geschlossen" },
                { "Closed", "Geschlossen" },
                { "Away", "Abwesend" },
                { "Frost-Guard", "Frostwächter" },
                { "Schedule", "Programm" },
                { "Manual Boost", "Manual Boost" },
                { "Eco", "Eco" },
                { "Night", "Nacht" },
                { "Comfort", "Komfort" },
                { "Comfort+", "Komfort+" },
            };
        }
    }
}
