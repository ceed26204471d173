// Stand-in for the designer's table of hidden strings: the texts are not in the sources, so each lookup hands back the id it is given, as text.
using System.Globalization;

public static class StringTable
{
    public static string GetString(int id) => id.ToString(CultureInfo.InvariantCulture);

    public static string Get(int id) => GetString(id);

    public static string qt(int id) => GetString(id);
}
