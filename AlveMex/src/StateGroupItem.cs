/// <summary>
/// Immutable record of a variable source, a name and a read-only flag, all fixed by the constructor
/// and read through accessor methods; no argument is checked for null.
/// </summary>
internal sealed class StateGroupItem
{
    internal string Name()
    {
        return m_Name;
    }

    internal VariableSource Source()
    {
        return m_Source;
    }

    internal bool IsReadOnly()
    {
        return m_IsReadOnly;
    }

    private readonly string m_Name;
    private readonly VariableSource m_Source;
    private readonly bool m_IsReadOnly;

    public StateGroupItem(VariableSource source, string name, bool isReadOnly)
    {
        m_Source = source;
        m_Name = name;
        m_IsReadOnly = isReadOnly;
    }
}
