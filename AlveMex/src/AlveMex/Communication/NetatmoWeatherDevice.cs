using System.Linq;

namespace AlveMex.Communication
{
    /// <summary>
    /// One station or module of a weather station; its variables are named after the readings
    /// (NetatmoAttributes).
    /// </summary>
    internal class NetatmoWeatherDevice : INetatmoDevice
    {
        NetatmoWeatherData _data;

        public string DeviceId { get; }
        public string ModuleId { get; }
        public System.Collections.Generic.IEnumerable<NetatmoVariable> Variables { get; }

        public NetatmoWeatherDevice(string deviceId, string moduleId, NetatmoVariable[] variables)
        {
            DeviceId = deviceId;
            ModuleId = moduleId;
            Variables = variables;
        }

        public void Update(NetatmoWeatherData data)
        {
            _data = data;
            UpdateVariables();
        }

        public void UpdateVariables()
        {
            if (_data == null)
                return;

            foreach (var variable in Variables)
            {
                switch (variable.Attribute)
                {
                    case NetatmoAttributes.AbsolutePressure: variable.SetVariable(_data.AbsolutePressure); break;
                    case NetatmoAttributes.Pressure: variable.SetVariable(_data.Pressure); break;
                    case NetatmoAttributes.pressure_trend: variable.SetVariable(_data.PressureTrend); break;
                    case NetatmoAttributes.CO2: variable.SetVariable(_data.CO2); break;
                    case NetatmoAttributes.Temperature: variable.SetVariable(_data.Temperature); break;
                    case NetatmoAttributes.temp_trend: variable.SetVariable(_data.TemperatureTrend); break;
                    case NetatmoAttributes.min_temp: variable.SetVariable(_data.MinTemp); break;
                    case NetatmoAttributes.max_temp: variable.SetVariable(_data.MaxTemp); break;
                    case NetatmoAttributes.Humidity: variable.SetVariable(_data.Humidity); break;
                    case NetatmoAttributes.Noise: variable.SetVariable(_data.Noise); break;
                    case NetatmoAttributes.Rain: variable.SetVariable(_data.Rain); break;
                    case NetatmoAttributes.sum_rain_1: variable.SetVariable(_data.SumRain1); break;
                    case NetatmoAttributes.sum_rain_24: variable.SetVariable(_data.SumRain24); break;
                    case NetatmoAttributes.WindStrength: variable.SetVariable(_data.WindStrength); break;
                    case NetatmoAttributes.WindAngle: variable.SetVariable(_data.WindAngle); break;
                    case NetatmoAttributes.WindDirection: variable.SetVariable(_data.WindDirection); break;
                    case NetatmoAttributes.GustStrength: variable.SetVariable(_data.GustStrength); break;
                    case NetatmoAttributes.GustAngle: variable.SetVariable(_data.GustAngle); break;
                    case "battery_percent": variable.SetVariable(_data.BatteryPercent); break;
                }
            }
        }
    }
}
