/*
 * Builds a snapshot of one Netatmo weather module from its JSON, with readings converted into the
 * units set in the account's administrative settings. Each Get*Units method returns the label that
 * matches the conversion done by its paired converter. When dashboard_data is absent, every
 * reading and WindDirection stay null. The converters return null for a missing or JSON-null
 * token.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
    internal class NetatmoWeatherData
    {
        internal NetatmoAdministrative Administrative { get; }

        internal string DeviceId { get; }

        internal string ModuleId { get; }

        internal string Name { get; }

        internal string[] DataTypes { get; }

        internal string Type { get; }

        internal int? RfStatus { get; }

        internal int? BatteryVp { get; }

        internal double? BatteryPercent { get; }

        internal double? AbsolutePressure { get; }

        internal double? Noise { get; }

        internal double? Temperature { get; }

        internal string TemperatureTrend { get; }

        internal double? Humidity { get; }

        internal double? Pressure { get; }

        internal string PressureTrend { get; }

        internal double? CO2 { get; }

        internal double? MinTemp { get; }

        internal double? MaxTemp { get; }

        internal double? Rain { get; }

        internal double? SumRain1 { get; }

        internal double? SumRain24 { get; }

        internal double? WindStrength { get; }

        internal string WindAngle { get; }

        internal string WindDirection { get; }

        internal double? GustStrength { get; }

        internal string GustAngle { get; }

        internal double? WindHistoric { get; }

        /// <summary>
        /// Eight compass points in 45° sectors, with N repeated at the end so that angles from 337
        /// up to 359 also map to N.
        /// </summary>
        private static readonly string[] WindDirections = new[]
        {
            "N",
            "NE",
            "E",
            "SE",
            "S",
            "SW",
            "W",
            "NW",
            "N"
        };

        public NetatmoWeatherData(string deviceId, JToken moduleJson, NetatmoAdministrative administrative)
        {
            DeviceId = deviceId;
            ModuleId = (string)moduleJson["_id"];
            Name = (string)moduleJson["module_name"];
            RfStatus = (int?)moduleJson["rf_status"];
            BatteryVp = (int?)moduleJson["battery_vp"];
            BatteryPercent = (double?)moduleJson["battery_percent"];
            // Set before the dashboard block, because every converter below reads the unit
            // settings from Administrative.
            Administrative = administrative;

            Type = (string)moduleJson["type"];
            DataTypes = moduleJson["data_type"].ToObject<string[]>();

            var dataToken = moduleJson["dashboard_data"];

            if (dataToken != null)
            {
                AbsolutePressure = GetPressure(dataToken["AbsolutePressure"]);
                Noise = (double?)dataToken["Noise"];
                Temperature = GetTemperature(dataToken["Temperature"]);
                TemperatureTrend = (string)dataToken["temp_trend"];
                Humidity = (double?)dataToken["Humidity"];
                Pressure = GetPressure(dataToken["Pressure"]);
                PressureTrend = (string)dataToken["pressure_trend"];
                CO2 = (double?)dataToken["CO2"];
                MinTemp = GetTemperature(dataToken["min_temp"]);
                MaxTemp = GetTemperature(dataToken["max_temp"]);
                Rain = GetRainLevel(dataToken["Rain"]);
                SumRain1 = GetRainLevel(dataToken["sum_rain_1"]);
                SumRain24 = GetRainLevel(dataToken["sum_rain_24"]);
                WindStrength = GetWindStrength(dataToken["WindStrength"]);
                WindAngle = (string)dataToken["WindAngle"];
                GustStrength = GetWindStrength(dataToken["GustStrength"]);
                GustAngle = (string)dataToken["GustAngle"];
                // Computed last because it reads the WindAngle assigned just above.
                WindDirection = GetWindDirection();
            }
        }

        /// <summary>
        /// Treats the raw value as mbar. For 1013: inHg gives 0.02953 * 1013 = 29.91 and mmHg gives
        /// 759.81, both to 2 decimals. mbar is rounded to a whole number, while an unlisted unit
        /// returns the value unrounded.
        /// </summary>
        private double? GetPressure(JToken value)
        {
            if ((value != null) && (value.Type != JTokenType.Null))
            {
                var baseValue = (double)value;

                switch (Administrative.PressureUnit)
                {
                    case NetatmoPressureUnit.inHg:   // inHg
                        return Math.Round(0.02953 * baseValue, 2);
                    case NetatmoPressureUnit.mbar:   // mbar
                        return Math.Round(baseValue);
                    case NetatmoPressureUnit.mmHg:   // mmHg
                        return Math.Round(0.750062 * baseValue, 2);
                    default:                         // mbar
                        return baseValue;
                }
            }

            return null;
        }

        /// <summary>
        /// Labels mirror GetPressure's branches, so an unlisted unit reports mbar.
        /// </summary>
        internal string GetPressureUnits()
        {
            switch (Administrative.PressureUnit)
            {
                case NetatmoPressureUnit.inHg:
                    return "inHg";
                case NetatmoPressureUnit.mbar:
                    return "mbar";
                case NetatmoPressureUnit.mmHg:
                    return "mmHg";
                default:
                    return "mbar";
            }
        }

        /// <summary>
        /// Treats the raw value as millimetres. Imperial divides by 25.4 to 3 decimals, so 12.7
        /// becomes 0.5; otherwise the value is rounded to 1 decimal.
        /// </summary>
        private double? GetRainLevel(JToken value)
        {
            if ((value != null) && (value.Type != JTokenType.Null))
            {
                var baseValue = (double)value;

                switch (Administrative.Unit)
                {
                    case NetatmoUnit.ImperialSystem:   // inches
                        return Math.Round(baseValue / 25.4, 3);
                    case NetatmoUnit.MetricSystem:    // mm
                    default:                         // mm
                        return Math.Round(baseValue, 1);
                }
            }

            return null;
        }

        internal string GetRainLevelUnits()
        {
            switch (Administrative.Unit)
            {
                case NetatmoUnit.ImperialSystem:   // inches
                    return "in";
                case NetatmoUnit.MetricSystem:    // mm
                default:                         // mm
                    return "mm";
            }
        }

        /// <summary>
        /// Per-hour form of the labels from GetRainLevelUnits.
        /// </summary>
        internal string GetRainRateUnits()
        {
            switch (Administrative.Unit)
            {
                case NetatmoUnit.ImperialSystem:   // inches
                    return "in/h";
                case NetatmoUnit.MetricSystem:    // mm
                default:                         // mm
                    return "mm/h";
            }
        }

        /// <summary>
        /// Only the imperial setting converts; every other setting keeps the raw Celsius value.
        /// </summary>
        private double? GetTemperature(JToken value)
        {
            if ((value != null) && (value.Type != JTokenType.Null))
            {
                var baseValue = (double)value;

                switch (Administrative.Unit)
                {
                    case NetatmoUnit.ImperialSystem:   // °F
                        return TemperatureConverter.ToFahrenheit(baseValue);
                    case NetatmoUnit.MetricSystem:    // °C
                        return baseValue;
                    default:                         // °C
                        return baseValue;
                }
            }

            return null;
        }

        internal string GetTemperatureUnits()
        {
            switch (Administrative.Unit)
            {
                case NetatmoUnit.ImperialSystem:    // °F
                    return "F";
                case NetatmoUnit.MetricSystem:    // °C
                default:                         // °C
                    return "C";
            }
        }

        private string GetWindDirection()
        {
            // A missing or non-numeric angle gives null, which is distinct from the empty string
            // returned for an out-of-table index.
            if (!string.IsNullOrEmpty(WindAngle) && double.TryParse(WindAngle, out var windAngle))
            {
                var windDirection = string.Empty;
                // Adding 23 before dividing by 45 centres each sector on its point. For 100: 123 /
                // 45 = 2.73, truncated to 2, which is E. For 350: 373 / 45 = 8.28, giving 8, the
                // trailing N.
                var windAngleIndex = (int)((windAngle + 23d) / 45d);

                // An index past the table, from angles of 382 or more, yields an empty string.
                if (windAngleIndex < WindDirections.Count())
                {
                    windDirection = WindDirections[windAngleIndex];
                }

                return windDirection;
            }

            return null;
        }

        /// <summary>
        /// Treats the raw value as km/h. Knots divide by 1.852, mph by 1.609344 and m/s by 3.6. For
        /// 36 km/h that gives 19 knots, 22 mph and 10 m/s. m/s keeps 2 decimals, the others are
        /// whole numbers, and an unlisted unit returns the value unrounded.
        /// </summary>
        private double? GetWindStrength(JToken value)
        {
            if ((value != null) && (value.Type != JTokenType.Null))
            {
                var baseValue = (double)value;

                switch (Administrative.WindUnit)
                {
                    case NetatmoWindUnit.knot:   // knots
                        return Math.Round(baseValue / 1.852, 0);
                    case NetatmoWindUnit.kph:   // kph
                        return Math.Round(baseValue, 0);
                    case NetatmoWindUnit.mph:   // mph
                        return Math.Round(baseValue / 1.609344, 0);
                    case NetatmoWindUnit.ms:   // ms
                        return Math.Round(baseValue / 3.6, 2);
                    default:                    // kph
                        return baseValue;
                }
            }

            return null;
        }

        /// <summary>
        /// Labels mirror GetWindStrength's branches, so an unlisted unit reports km/h.
        /// </summary>
        internal string GetWindStrengthUnits()
        {
            switch (Administrative.WindUnit)
            {
                case NetatmoWindUnit.knot:   // knot
                    return "knot";
                case NetatmoWindUnit.kph:   // kph
                    return "km/h";
                case NetatmoWindUnit.mph:   // mph
                    return "mph";
                case NetatmoWindUnit.ms:   // ms
                    return "m/s";
                default:                    // kph
                    return "km/h";
            }
        }
    }
}
