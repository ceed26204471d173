/// <summary>
/// Item whose name is handed to the base constructor and then set again through SetName.
/// </summary>
internal sealed class NamedItem : NamedItemBase
{
    public NamedItem(string name) : base(name)
    {
        SetName(name);
    }
}
