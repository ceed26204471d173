/*
 * Converts raw text into display labels and scaled integers. Word values map to fixed labels, and
 * anything unmatched becomes "Off". Numeric text is multiplied by ten and snapped to a step, and
 * level values are first rescaled linearly.
 */
using System;
using System.Globalization;

internal static class StateMapper
{
    internal static string ToOnOff(string value)
    {
        // The match is case-sensitive, so "True" or null falls to "Off".
        switch (value)
        {
            case "true":
                return "On";
            case "false":
                return "Off";
            default:
                return "Off";
        }
    }

    internal static string ToPowerState(string value)
    {
        switch (value)
        {
            case "on":
                return "On";
            case "standby":
                return "Standby";
            default:
                return "Off";
        }
    }

    internal static object FormatLevel(string value)
    {
        var level = ParseWholeNumber(value);
        var step = 5;
        // For "50.7" the level is 50, and 48.5 - 80.5 gives -32. RoundToStep then returns -320.
        // The cast truncates toward zero.
        var number = (int)((97.0 * level / 100.0) - 80.5);
        return RoundToStep(number.ToString(), step);
    }

    private static int ParseWholeNumber(string value)
    {
        // Only the text before the first '.' is kept, and int.Parse throws on empty or non-numeric
        // input such as ".5".
        var asd = value.Split('.');
        var intVolume = int.Parse(asd[0]);
        return intVolume;
    }

    internal static object FormatStep5(string value)
    {
        var step = 5;
        return RoundToStep(value, step);
    }

    internal static object FormatStep20(string value)
    {
        var step = 20;
        return RoundToStep(value, step);
    }

    private static int RoundToStep(string value, int step)
    {
        int iVal;
        double dVal;

        // The result is in tenths, rounded to a multiple of step. For "1.23" with step 5, 12.3/5 =
        // 2.46 rounds to 2, giving 10. Unparsable text yields 0.
        if (Double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dVal))
        {
            var scale = 10;
            var res = (double)scale * dVal / step;

            // Math.Round defaults to round-half-to-even, so 2.5 becomes 2.
            var res2 = Math.Round(res);
            iVal = step * (int)res2;
            return iVal;
        }

        return 0;
    }
}
