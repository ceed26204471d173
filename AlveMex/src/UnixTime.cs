using System;

static class UnixTime
{
    private static readonly DateTime _epochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Get the seconds since Jan 1, 1970.
    /// </summary>
    internal static double ToUnixTime(DateTime date)
    {
        // Local or unspecified dates are shifted to UTC first; a date already in UTC is unchanged.
        return ToUnixTimeUtc(date.ToUniversalTime());
    }

    internal static double ToUnixTimeUtc(DateTime date)
    {
        // Rounded to two decimals, so sub-10ms precision is lost and a round trip may differ
        // slightly.
        return Math.Round(date.Subtract(_epochTime).TotalSeconds, 2);
    }

    /// <summary>
    /// Converts epoch double to a date time that is in local time.
    /// </summary>
    internal static DateTime FromUnixTime(double epochTime)
    {
        return FromUnixTimeUtc(epochTime).ToLocalTime();
    }

    internal static DateTime FromUnixTimeUtc(double epochTime)
    {
        // The result has DateTimeKind.Utc because the epoch does.
        return _epochTime.AddSeconds(epochTime);
    }
}
