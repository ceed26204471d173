/*
 * Supplies the French string table used by the translation lookup, mapping each English interface
 * text, the key, to its French form. Translations.Initialize calls GetTranslations when the
 * culture's two-letter language code is fr and keeps the returned dictionary as the active table
 * for every later lookup.
 */
using System.Collections.Generic;

namespace AlveMex.Data.Translations
{
    internal class FrenchTranslations
    {
        /// <summary>
        /// Builds a new dictionary on every call, so each caller owns its copy and edits to it
        /// don't reach later calls.
        /// </summary>
        internal static Dictionary<string, string> GetTranslations()
        {
            // The initializer calls Add for each pair, so a repeated key throws ArgumentException
            // when this method runs. Keys use the default ordinal, case-sensitive comparer, so
            // they must match the English text exactly as passed to Translations.Get. An entry
            // whose value equals its key, such as Garage, still returns the same text.
            return new Dictionary<string, string>
            {
                { "About this app", "À propos de cette application" },
                { "Add a device", "Ajouter un périphérique" },
                { "Auto", "Auto" },
                { "Auto Changeover", "Commutation automatique" },
                { "Climate", "Climat" },
                { "Color", "Couleur" },
                { "Cool", "Refroidir" },
                { "Cooling", "Refroidissement" },
                { "Dark", "Sombre" },
                { "Devices", "Périphériques" },
                { "Donate", "Faire un don" },
                { "Doors", "Portes" },
                { "Down", "En bas" },
                { "Fan", "Ventilateur" },
                { "Fans", "Ventilateurs" },
                { "Garage", "Garage" },
                { "Heat", "Chauffer" },
                { "Heating", "Chauffage" },
                { "Humidity", "Humidité" },
                { "Light", "Clair" },
                { "Lights", "Lumières" },
                { "Lock", "Verrouiller" },
                { "Manual", "Manuel" },
                { "Minutes", "Minutes" },
                { "Mode", "Mode" },
                { "More", "Plus" },
                { "Off", "Éteint" },
                { "On", "Allumé" },
                { "Privacy Statement", "Déclaration de confidentialité" },
                { "Rate this app", "Évaluer cette application" },
                { "Scenes", "Scénarios" },
                { "Security", "Sécurité" },
                { "Setpoint", "Consigne" },
                { "Settings", "Paramètres" },
                { "Shades", "Stores" },
                { "State", "État" },
                { "Stop", "Stop" },
                { "Temperature", "Température" },
                { "Unlock", "Déverrouiller" },
                { "Up", "En haut" },
                { "Whites", "Blancs" },
                { "Open", "Ouvrir" },
                { "Opening", "Ouverture"},
                { "Opened", "Ouvert" },
                { "Close", "Fermer" },
                { "Closing", "Fermeture" },
                { "Closed", "Fermée" },
                { "Away", "Absent" },
                { "Frost-Guard", "Hors-Gel" },
                { "Schedule", "Planning" },
                { "Manual Boost", "Manual Boost" },
                { "Eco", "Éco" },
                { "Night", "Nuit" },
                { "Comfort", "Confort" },
                { "Comfort+", "Confort+" },
            };
        }
    }
}
