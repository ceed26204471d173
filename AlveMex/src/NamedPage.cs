/// <summary>
/// Pairs a name with a ValueMode, each readable and replaceable through its own getter and setter.
/// </summary>
sealed class NamedPage
{
    string name;
    ValueMode page;

    public NamedPage(string name, ValueMode page)
    {
        this.SetName(name);
        this.SetPage(page);
    }

    public string GetName()
    {
        return this.name;
    }

    public void SetName(string name)
    {
        this.name = name;
    }

    public ValueMode GetPage()
    {
        return this.page;
    }

    public void SetPage(ValueMode page)
    {
        this.page = page;
    }
}
