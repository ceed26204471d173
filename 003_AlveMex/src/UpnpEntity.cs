using Newtonsoft.Json.Linq;
using System.Collections.Generic;

/// <summary>
/// Base for device entities; subclasses override the JSON, execute and refresh hooks, which do
/// nothing by default.
/// </summary>
internal abstract class UpnpEntity
{
    private readonly string _name;

    private readonly string _type;

    private readonly DeviceContext _parent;

    private string _valueOne;

    private string _valueTwo;

    private string _valueThree;

    private readonly List<DeviceProperty2> _items;

    public UpnpEntity(string name, string type, DeviceContext parent)
    {
        _name = name;
        _type = type;
        _parent = parent;
        _items = new List<DeviceProperty2>();
    }

    internal string GetName()
    {
        return _name;
    }

    /// <summary>
    /// Hides object.GetType, so callers typed as the base class get the entity type string, not the
    /// CLR type.
    /// </summary>
    internal new string GetType()
    {
        return _type;
    }

    internal DeviceContext GetParent()
    {
        return _parent;
    }

    internal string GetValueOne()
    {
        return _valueOne;
    }

    internal void SetValueOne(string value)
    {
        _valueOne = value;
    }

    internal string GetValueTwo()
    {
        return _valueTwo;
    }

    internal void SetValueTwo(string value)
    {
        _valueTwo = value;
    }

    internal string GetValueThree()
    {
        return _valueThree;
    }

    internal void SetValueThree(string value)
    {
        _valueThree = value;
    }

    public List<DeviceProperty2> GetItems()
    {
        return _items;
    }

    /// <summary>
    /// Returns true as soon as one item matches; an empty list returns false.
    /// </summary>
    public bool HasMatchingItem()
    {
        foreach (DeviceProperty2 item in GetItems())
        {
            if (item.IsMatch())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Subclasses must opt in; by default an entity is unsupported.
    /// </summary>
    public virtual bool IsSupported()
    {
        return false;
    }

    protected string FormatIdentity()
    {
        // The DeviceContext is written as its integer value, for example "Name,Type,2".
        return string.Format("{0},{1},{2}", GetName(), GetType(), (int)GetParent());
    }

    protected string FormatIdentityWithIndex(int index)
    {
        return string.Format("{0},{1},{2},{3}", GetName(), GetType(), (int)GetParent(), index);
    }

    internal virtual JObject BuildJson(string name, int index, string first, string second)
    {
        return null;
    }

    /// <summary>
    /// By default this does the same as BuildJson; override it to add default values.
    /// </summary>
    internal virtual JObject BuildJsonWithDefaults(string name, int index, string first, string second)
    {
        return BuildJson(name, index, first, second);
    }

    internal virtual string GetFirstPropertyName(string name, JObject json)
    {
        // Returns null for an empty object, or when the first token is not a property.
        return (json.First as JProperty)?.Name;
    }

    internal virtual void ProcessJson(JObject json)
    {
    }

    internal virtual void Execute(string name, int index, string first, string second)
    {
    }

    internal virtual void Refresh()
    {
    }

    internal void ApplyToItems()
    {
        foreach (DeviceProperty2 item in GetItems())
        {
            item.Apply();
        }
    }
}
