/*
 * Converts between DateTime values and Unix epoch seconds, with the epoch held as a UTC DateTime.
 */
namespace AlveMex.Communication
{
    using System;
    internal static class UnixTimeConverter
    {
        static readonly DateTime Jan1St1970 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        internal static Double ConvertToEpochSeconds(DateTime localTime)
        {
            // ToUniversalTime treats an Unspecified kind as local and leaves a Utc value
            // unchanged.
            return ConvertToEpochSecondsFromUtcTime(localTime.ToUniversalTime());
        }

        internal static Double ConvertToEpochSecondsFromUtcTime(DateTime utcTime)
        {
            // The result keeps two decimal places, i.e. hundredths of a second.
            return Math.Round(utcTime.Subtract(Jan1St1970).TotalSeconds, 2);
        }

        internal static DateTime ConvertToLocalTime(Double epochSeconds)
        {
            return ConvertToUtcTime(epochSeconds).ToLocalTime();
        }

        internal static DateTime ConvertToUtcTime(Double epochSeconds)
        {
            // The result has Utc kind, taken from the epoch constant.
            return Jan1St1970.AddSeconds(epochSeconds);
        }
    }
}
