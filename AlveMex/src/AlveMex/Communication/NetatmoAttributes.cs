/*
 * Holds the Netatmo attribute names as string constants, each built with nameof so its value is
 * exactly its own identifier, for example WindStrength holds "WindStrength" and sum_rain_24 holds
 * "sum_rain_24". Renaming a constant therefore also changes the text it carries.
 */
namespace AlveMex.Communication
{
    internal static class NetatmoAttributes
    {
        public const string AbsolutePressure = nameof(AbsolutePressure);
        public const string Pressure = nameof(Pressure);
        public const string pressure_trend = nameof(pressure_trend);
        public const string CO2 = nameof(CO2);
        /// <summary>
        /// Temperature holds "Temperature" and temperature below holds "temperature"; they differ
        /// under ordinal comparison but match under a case-insensitive one.
        /// </summary>
        public const string Temperature = nameof(Temperature);
        public const string temp_trend = nameof(temp_trend);
        public const string min_temp = nameof(min_temp);
        public const string max_temp = nameof(max_temp);
        public const string Humidity = nameof(Humidity);
        public const string Noise = nameof(Noise);
        public const string Rain = nameof(Rain);
        public const string sum_rain_1 = nameof(sum_rain_1);
        public const string sum_rain_24 = nameof(sum_rain_24);
        public const string WindStrength = nameof(WindStrength);
        public const string WindAngle = nameof(WindAngle);
        public const string WindDirection = nameof(WindDirection);
        public const string GustStrength = nameof(GustStrength);
        public const string GustAngle = nameof(GustAngle);
        public const string setpoint_temp = nameof(setpoint_temp);
        public const string boiler_status = nameof(boiler_status);
        /// <summary>
        /// Lower-case twin of Temperature above; the two keys only stay apart when compared
        /// case-sensitively.
        /// </summary>
        public const string temperature = nameof(temperature);
        public const string hold_state = nameof(hold_state);
        public const string hold_end_time = nameof(hold_end_time);
        public const string hold_activity = nameof(hold_activity);
        public const string supported_hold_activities = nameof(supported_hold_activities);
        public const string VideoStream = nameof(VideoStream);
        public const string Events = nameof(Events);
    }
}
