/// <summary>
/// Holds a fixed initial string next to a changeable current string, which stays null until
/// SetCurrentValue is first called.
/// </summary>
internal sealed class ValueHolder
{
    private readonly string _initialValue;
    private string _currentValue;
    public ValueHolder(string initialValue)
    {
        _initialValue = initialValue;
    }
    public string GetInitialValue()
    {
        return _initialValue;
    }
    public string GetCurrentValue()
    {
        return _currentValue;
    }
    public void SetCurrentValue(string value)
    {
        _currentValue = value;
    }
}
