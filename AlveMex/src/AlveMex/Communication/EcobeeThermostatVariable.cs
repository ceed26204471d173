/*
 * Wraps a stored Ecobee thermostat variable and exposes its thermostat ID, remote sensor ID and a
 * normalized Path. The two IDs are read live from Data on each access. Path is computed once in
 * the constructor through UpgradePath, so it does not follow later changes to the stored path.
 */
using AlveMex.Data;

namespace AlveMex.Communication
{
    internal class EcobeeThermostatVariable : BaseDeviceVariable
    {
        public string ThermostatID { get { return Data.ThermostatID; } }
        public string Path { get; }
        public string RemoteSensorID { get { return Data.RemoteSensorID; } }

        /// <summary>
        /// Hides the base Data property with the typed version; the as-cast yields null if the base
        /// holds another data type.
        /// </summary>
        public new Data.EcobeeThermostatVariable Data { get { return base.Data as Data.EcobeeThermostatVariable; } }

        public EcobeeThermostatVariable(Data.EcobeeThermostatVariable data) : base(data)
        {
            Path = UpgradePath(data.Path);
        }

        /// <summary>
        /// Turns a stored path into a short variable key. Slash paths are first rewritten into
        /// $-form, so "/runtime/actualTemperature" becomes "$.runtime.actualTemperature", which
        /// then maps to "temperature". Other $ paths, and paths starting with neither / nor $, pass
        /// through unchanged; null or empty gives an empty string.
        /// </summary>
        private string UpgradePath(string path)
        {
            if (path != null && path.Length > 0)
            {
                if (path[0] == '/')
                {
                    path = "$" + path.Replace('/', '.');
                }
                if (path[0] == '$')
                {
                    switch (path)
                    {
                        case "$.runtime.actualHumidity":
                            return "humidity";
                        case "$.runtime.actualTemperature":
                            return "temperature";
                        case "$.runtime.desiredHeat":
                            return "heating_setpoint";
                        case "$.runtime.desiredCool":
                            return "cooling_setpoint";
                        case "$.runtime.desiredFanMode":
                            return "fan_mode";
                        case "$.settings.hvacMode":
                            return "hvac_mode";
                        case "$.events.holdClimateRef":
                            return "hold_activity";
                        default:
                            return path;
                    }
                }
                return path;
            }
            return string.Empty;
        }

        private string ConvertToJsonPath(string path)
        {
            if (!path.StartsWith("$"))
            {
                return "$" + path.Replace('/', '.');
            }
            return path;
        }
    }
}
