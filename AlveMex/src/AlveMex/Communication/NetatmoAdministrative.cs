/*
 * Reads the unit, wind-unit and pressure-unit codes from a JSON node and casts them to enums. When
 * any field is missing or not a number, the exception is caught and an object with default values
 * is returned instead.
 */
using AlveMex.Net.Connectivity;
using AlveMex.Settings;
using Newtonsoft.Json.Linq;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Headers;
using Essentials = Xamarin.Essentials;

namespace AlveMex.Communication
{
    internal class NetatmoAdministrative
    {
        internal NetatmoUnit Unit { get; private set; }
        internal NetatmoWindUnit WindUnit { get; private set; }
        internal NetatmoPressureUnit PressureUnit { get; private set; }

        public NetatmoAdministrative()
        {
        }

        public static NetatmoAdministrative Create(JToken json)
        {
            try
            {
                var administrative = new NetatmoAdministrative();
                administrative.Unit = (NetatmoUnit)(int)json["unit"];
                administrative.WindUnit = (NetatmoWindUnit)(int)json["windunit"];
                administrative.PressureUnit = (NetatmoPressureUnit)(int)json["pressureunit"];

                // Beaufort wind readings are replaced with kph.
                if (administrative.WindUnit == NetatmoWindUnit.beaufort)
                {
                    administrative.WindUnit = NetatmoWindUnit.kph;
                }

                return administrative;
            }
            catch
            {
                return new NetatmoAdministrative();
            }
        }
    }
}
