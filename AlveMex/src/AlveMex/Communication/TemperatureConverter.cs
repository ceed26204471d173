/*
 * Converts temperatures between Celsius and Fahrenheit and rounds them to half-degree steps.
 */
namespace AlveMex.Communication
{
    using System;

    internal static class TemperatureConverter
    {
        public static double RoundToNearestPoint5(double value)
        {
            // Doubling, rounding with midpoints away from zero, then halving gives the nearest
            // 0.5; e.g. 2.3 becomes 4.6, then 5, then 2.5.
            return Math.Round(value * 2, MidpointRounding.AwayFromZero) / 2;
        }

        public static int ToFahrenheit(double celsius)
        {
            return (int)Math.Round(celsius * 9.0 / 5.0 + 32);
        }

        public static double ToCelsius(double fahrenheit)
        {
            return (fahrenheit - 32.0) * 5.0 / 9.0;
        }

        public static string ToCelsiusString(double fahrenheit)
        {
            var tempCelsius = Math.Round(ToCelsius(fahrenheit) * 2, MidpointRounding.AwayFromZero) / 2;
            var truncated = (int)Math.Truncate(tempCelsius);
            // Whole values print without a fraction: 70°F gives 21.11, which rounds to 21 and
            // prints as "21"; 71°F gives 21.5.
            if (tempCelsius == truncated)
            {
                return truncated.ToString();
            }

            return tempCelsius.ToString();
        }
    }
}
