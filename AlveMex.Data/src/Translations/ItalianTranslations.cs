/*
 * Supplies the Italian string table that Translations.Initialize loads when the culture's
 * two-letter language code is it, including regional cultures such as it-CH. Each English key maps
 * to the Italian text that Translations.Get returns in its place.
 */
using System.Collections.Generic;

namespace AlveMex.Data.Translations
{
    internal class ItalianTranslations
    {
        /// <summary>
        /// A new dictionary is created per call and nothing is cached in this class, so calling
        /// Initialize again rebuilds the table from scratch.
        /// </summary>
        internal static Dictionary<string, string> GetTranslations()
        {
            // Each pair is added with Add, so a duplicate key would throw ArgumentException at
            // call time rather than overwrite the earlier entry. The default comparer is
            // case-sensitive: Translations.Get("Comfort+") finds an entry, while "comfort+"
            // returns itself unchanged. A key missing from this list simply leaves the English
            // text on screen.
            return new Dictionary<string, string>
            {
                { "About this app", "Informazioni sull'app" },
                { "Add a device", "Aggiungi un dispositivo" },
                { "Auto", "Auto" },
                { "Auto Changeover", "Conversione automatica" },
                { "Climate", "Clima" },
                { "Color", "Colore" },
                { "Cool", "Raffreddare" },
                { "Cooling", "Raffreddamento" },
                { "Dark", "Scuro" },
                { "Devices", "Dispositivi" },
                { "Donate", "Donazione" },
                { "Doors", "Porte" },
                { "Down", "Giù" },
                { "Fan", "Ventilatore" },
                { "Fans", "Ventilatori" },
                { "Garage", "Garage" },
                { "Heat", "Riscaldare" },
                { "Heating", "Riscaldamento" },
                { "Humidity", "Umidità" },
                { "Light", "Chiari" },
                { "Lights", "Luci" },
                { "Lock", "Serrare" },
                { "Manual", "Manuale" },
                { "Minutes", "Minuti" },
                { "Mode", "Modalità" },
                { "More", "Altro" },
                { "Off", "Disattivo" },
                { "On", "Attivo" },
                { "Privacy Statement", "Informativa sulla privacy" },
                { "Rate this app", "Valuta l'app" },
                { "Scenes", "Scene" },
                { "Security", "Sicurezza" },
                { "Setpoint", "Impostazione" },
                { "Settings", "Impostazioni" },
                { "Shades", "Tende" },
                { "State", "Stato" },
                { "Stop", "Fermare" },
                { "Temperature", "Temperatura" },
                { "Unlock", "Disserrare" },
                { "Up", "Su" },
                { "Whites", "Bianchi" },
                { "Open", "Aprire" },
                { "Opening", "Apertura" },
                { "Opened", "Aperto" },
                { "Close", "Chiudere" },
                { "Closing", "Chiusura" },
                { "Closed", "Chiuso" },
                { "Away", "Assente" },
                { "Frost-Guard", "Antigelo" },
                { "Schedule", "Programma" },
                { "Manual Boost", "Incremento Manuale" },
                { "Eco", "Economico" },
                { "Night", "Notte" },
                { "Comfort", "Comfort" },
                { "Comfort+", "Comfort+" },
            };
        }
    }
}
