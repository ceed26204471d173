/// <summary>
/// Immutable pair; either part may be null, since the constructor does no checks.
/// </summary>
internal sealed class NameValuePair
{
    public NameValuePair(string name, string value)
    {
        Name = name;
        Value = value;
    }

    /// <summary>
    /// Gets the name.
    /// </summary>
    /// <value>
    /// The name.
    /// </value>
    public string Name { get; private set; }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <value>
    /// The value.
    /// </value>
    public string Value { get; private set; }
}
