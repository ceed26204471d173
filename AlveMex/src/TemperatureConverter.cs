/*
 * Rounds temperatures to half degrees and converts between Celsius and Fahrenheit.
 */
using System;

internal static class TemperatureConverter
{
    // Methods
    public static double RoundToHalf(double value)
    {
        // 21.3 becomes 42.6, rounds to 43, then gives 21.5. Exact quarters round away from zero,
        // so 21.25 gives 21.5.
        return Math.Round(value * 2, MidpointRounding.AwayFromZero) / 2;
    }

    public static int CelsiusToFahrenheit(double value)
    {
        return (int)Math.Round(value * 9 / 5 + 32);
    }

    public static double FahrenheitToCelsius(double value)
    {
        return (value - 32) * 5 / 9;
    }

    public static string FormatFahrenheitAsCelsius(double value)
    {
        // 71°F is 21.67°C, which rounds to 21.5 and gives "21.5". 72°F is 22.22°C, which rounds to
        // 22 and prints "22" with no fraction.
        double num = Math.Round(FahrenheitToCelsius(value) * 2, MidpointRounding.AwayFromZero) / 2;
        int num2 = (int)Math.Truncate(num);
        if (num == num2)
        {
            return num2.ToString();
        }
        return num.ToString();
    }
}
