/*
 * Supplies the Spanish string table that Translations.Initialize selects for cultures whose
 * two-letter language code is es, such as es-ES or es-MX. Translations.Get looks each English key
 * up here and shows the mapped Spanish text instead.
 */
using System.Collections.Generic;

namespace AlveMex.Data.Translations
{
    internal class SpanishTranslations
    {
        /// <summary>
        /// Builds and returns a new dictionary on every call; the caller keeps the only reference,
        /// and this class holds no state of its own.
        /// </summary>
        internal static Dictionary<string, string> GetTranslations()
        {
            // Because the initializer uses Add, two entries with the same key would throw
            // ArgumentException when this method runs, so each English text must appear once.
            // Matching is ordinal and case-sensitive, and any text not listed here passes through
            // Translations.Get unchanged. Manual and Color map to identical strings, so they read
            // the same in either language.
            return new Dictionary<string, string>
            {
                { "About this app", "Acerca de esta aplicación" },
                { "Add a device", "Agregar un dispositivo" },
                { "Auto", "Automático" },
                { "Auto Changeover", "Cambio automático" },
                { "Climate", "Clima" },
                { "Color", "Color" },
                { "Cool", "Refrigerar" },
                { "Cooling", "Refrigerante" },
                { "Dark", "Oscuro" },
                { "Devices", "Dispositivos" },
                { "Donate", "Donar" },
                { "Doors", "Puertas" },
                { "Down", "Abajo" },
                { "Fan", "Ventilador" },
                { "Fans", "Ventiladores" },
                { "Garage", "Garaje" },
                { "Heat", "Calentar" },
                { "Heating", "Calefacción" },
                { "Humidity", "Humedad" },
                { "Light", "Claro" },
                { "Lights", "Luces" },
                { "Lock", "Bloquear" },
                { "Manual", "Manual" },
                { "Minutes", "Minutos" },
                { "Mode", "Modo" },
                { "More", "Más" },
                { "Off", "Apagado" },
                { "On", "Encendido" },
                { "Privacy Statement", "Declarción de privacidad" },
                { "Rate this app", "Calificar la aplicación" },
                { "Scenes", "Escenas" },
                { "Security", "Seguridad" },
                { "Setpoint", "Consigna" },
                { "Settings", "Ajustes" },
                { "Shades", "Persianas" },
                { "State", "Estado" },
                { "Stop", "Detener" },
                { "Temperature", "Temperatura" },
                { "Unlock", "Desbloquear" },
                { "Up", "Arriba" },
                { "Whites", "Blancas" },
                { "Open", "Abrir" },
                { "Opening", "Abriendo" },
                { "Opened", "Abierto" },
                { "Close", "Cerrar" },
                { "Closing", "Cerrando" },
                { "Closed", "Cerrado" },
                { "Away", "Ausente" },
                { "Frost-Guard", "Anti-Hielo" },
                { "Schedule", "Programa" },
                { "Manual Boost", "Incremento Manual" },
                { "Eco", "Eco" },
                { "Night", "Noche" },
                { "Comfort", "Cómodo" },
                { "Comfort+", "Cómodo+" },
            };
        }
    }
}
