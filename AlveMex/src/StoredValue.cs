/// <summary>
/// Pairs a text label with a value of any type, each read and replaced only through its own get and
/// set methods.
/// </summary>
internal sealed class StoredValue
{
    #region Fields

    private string text;

    private object value;

    #endregion

    #region Constructors

    public StoredValue(string name)
    {
        SetText(name);
        // The value starts as an empty string rather than null.
        SetValue(string.Empty);
    }

    #endregion

    #region Methods

    internal string GetText()
    {
        return text;
    }

    internal void SetText(string name)
    {
        this.text = name;
    }

    internal object GetValue()
    {
        return this.value;
    }

    internal void SetValue(object value)
    {
        this.value = value;
    }
    #endregion
}
