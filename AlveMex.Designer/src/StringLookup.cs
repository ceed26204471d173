/// <summary>
/// Two static getters, each returning StringTable.qt's result for its own fixed integer.
/// </summary>
public sealed class StringLookup
{
    public static string GetFirstText()
    {
        return StringTable.qt(1892163288);
    }

    public static string GetSecondText()
    {
        return StringTable.qt(1892158461);
    }
}
