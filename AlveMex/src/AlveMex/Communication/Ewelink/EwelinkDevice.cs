using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace AlveMex.Communication;

/// <summary>
/// Base for eWeLink devices; subclasses override the JSON, execute and refresh hooks, which do
/// nothing by default. Their device objects carry the id "id,key,uiid".
/// </summary>
internal abstract class EwelinkDevice
{
    private readonly string _deviceId;

    private readonly string _deviceKey;

    private readonly EwelinkUiid _uiid;

    private string _valueOne;

    private string _valueTwo;

    private string _valueThree;

    private readonly List<EwelinkVariable> _items;

    protected EwelinkDevice(string deviceId, string deviceKey, EwelinkUiid uiid)
    {
        _deviceId = deviceId;
        _deviceKey = deviceKey;
        _uiid = uiid;
        _items = new List<EwelinkVariable>();
    }

    /// <summary>
    /// The device id.
    /// </summary>
    public string DeviceId => _deviceId;

    /// <summary>
    /// The device's key, which encrypts its data on the local network.
    /// </summary>
    public string DeviceKey => _deviceKey;

    public EwelinkUiid Uiid => _uiid;

    public string Name { get; set; }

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

    public List<EwelinkVariable> Variables
    {
        get { return _items; }
    }

    /// <summary>
    /// Subclasses must opt in; by default a device does not answer on the local network (port
    /// 8081, AES-encrypted data).
    /// </summary>
    public virtual bool LocalAccess => false;

    protected string CreateDeviceObjectId()
    {
        // The uiid is written as its integer value, for example "Id,Key,2".
        return string.Format("{0},{1},{2}", DeviceId, DeviceKey, (int)Uiid);
    }

    protected string CreateDeviceObjectId(int index)
    {
        return string.Format("{0},{1},{2},{3}", DeviceId, DeviceKey, (int)Uiid, index);
    }

    internal abstract IEnumerable<Data.Device> CreateDeviceObjects();

    internal virtual JObject GetChangeRequestParams(string name, int index, string first, string second)
    {
        return null;
    }

    /// <summary>
    /// By default this does the same as GetChangeRequestParams; override it to add default values.
    /// </summary>
    internal virtual JObject GetLocalChangeRequestParams(string name, int index, string first, string second)
    {
        return GetChangeRequestParams(name, index, first, second);
    }

    internal virtual string GetFirstPropertyName(string name, JObject json)
    {
        // Returns null for an empty object, or when the first token is not a property.
        return (json.First as JProperty)?.Name;
    }

    internal virtual void LoadState(JObject json)
    {
    }

    internal virtual void OnSuccessfulChangeRequest(string name, int index, string first, string second)
    {
    }

    internal virtual void UpdateVariables()
    {
    }
}
