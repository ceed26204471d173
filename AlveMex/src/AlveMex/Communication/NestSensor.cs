/*
 * Keeps a remote sensor's battery level, temperature and structure id from its JSON and copies
 * them into its variables. To express the temperature in the right scale, it finds a thermostat
 * through the sensor's structure, via the client's device lookup.
 */
using Newtonsoft.Json.Linq;
using System.Linq;
using NestClientAttribute = AlveMex.Data.NestClientAttribute;

namespace AlveMex.Communication
{
    /// <summary>
    /// Represents a remote temperature sensor device that exists within a structure in the API.
    /// </summary>
    class NestSensor : NestDevice
    {
        public double? Temperature { get; set; }
        public double? BatteryLevel { get; set; }
        public string StructureId { get; set; }
        public NestThermostat Thermostat { get; set; }

        public NestSensor(NestClient client, string deviceId) : base(client, deviceId)
        {
        }

        public override void LoadObjectData(string objectKey, JObject objectData)
        {
            // Casting a JToken to a nullable type yields null for a missing or null key, so absent
            // fields clear the property instead of throwing.
            BatteryLevel = (double?)objectData["battery_level"];
            Temperature = (double?)objectData["current_temperature"];
            StructureId = (string)objectData["structure_id"];
        }

        private void SetThermostat()
        {
            // Once a thermostat is found it is kept. While none is found, the lookup runs again on
            // every update.
            if (Thermostat == null)
            {
                if (Client.GetDevice("structure." + StructureId) is NestStructure structure)
                {
                    // The first id in the structure's device list is taken. If that device is not
                    // a NestThermostat, Thermostat stays null.
                    var deviceId = structure.Devices?.FirstOrDefault();
                    if (deviceId != null)
                    {
                        Thermostat = Client.GetDevice(deviceId) as NestThermostat;
                    }
                }
            }
        }

        public override void UpdateVariables()
        {
            SetThermostat();

            foreach (var variable in Variables)
            {
                switch (variable.Attribute)
                {
                    case NestClientAttribute.battery_level:
                        variable.SetVariable(BatteryLevel?.ToString());
                        break;
                    case NestClientAttribute.temperature:
                        // With no thermostat yet, a null scale is passed both to ScaleTemperature
                        // and to the variable.
                        variable.SetVariable(Client.ScaleTemperature(Temperature, Thermostat?.TemperatureScale), Thermostat?.TemperatureScale);
                        break;
                }
            }
        }
    }
}
