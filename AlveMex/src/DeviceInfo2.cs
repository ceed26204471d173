using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Device as seen by scripts: the indexer reads attribute values from the hub and pushes writes to
/// the matching adapters.
/// </summary>
internal sealed class DeviceInfo2
{
  string[] _Capabilities;
  string[] _Attributes;
  PluginDeviceAdapter[] _Subscribers;

  public DeviceInfo2()
  {
  }

  public string Id
  {
    get; set;
  }

  public string Name
  {
    get; set;
  }

  public string Icon
  {
    get; set;
  }

  public string DeviceType
  {
    get; set;
  }

  public string DisplayName
  {
    get; set;
  }

  public string TileTemplate
  {
    get; set;
  }

  public string DetailsTemplate
  {
    get; set;
  }

  public string[] Capabilities
  {
    get
    {
      return _Capabilities;
    }
    set
    {
      _Capabilities = value;
    }
  }

  public string[] Attributes
  {
    get
    {
      return _Attributes;
    }
    set
    {
      _Attributes = value;
    }
  }

  public object this[string attributeName]
  {
    get
    {
      return property(attributeName);
    }
    set
    {
      setProperty(attributeName, value);
    }
  }

  object property(string attributeName)
  {
    // Variables are looked up by the name "DeviceName.Attribute".
    VariableBase _variable = DeviceHub.GetInstance().FindVariable(this.Name + "." + attributeName);
    if (_variable != null)
      return _variable.Data(true);

    return null;
  }

  public bool HasSubscribers()
  {
    // Throws if SetSubscribers was never called, unlike setProperty, which checks for null.
    foreach (PluginDeviceAdapter _subscriber in _Subscribers)
    {
      if (_subscriber.HasSubscribers())
        return true;
    }

    return false;
  }

  public bool HasSubscribers(string attributeName)
  {
    foreach (PluginDeviceAdapter _subscriber in _Subscribers)
    {
      if ((_subscriber.GetAttribute() == attributeName)&&(_subscriber.HasSubscribers()))
        return true;
    }

    return false;
  }

  void setProperty(string attributeName, object propertyValue)
  {
    if (_Subscribers != null)
    {
      foreach (PluginDeviceAdapter _subscriber in _Subscribers.Where(i => (i.GetDeviceId() == Id) && (i.GetAttribute() == attributeName)))
      {
        // Color takes a dictionary with Hue and Saturation on a 0 to 100 scale at full brightness;
        // for example Hue 50, Saturation 100 becomes HSV (0.5, 1.0, 1.0). Missing or non-numeric
        // entries produce "Unknown".
        if (attributeName == "Color")
        {
          System.Collections.Generic.IDictionary<string, object> _hsbcolor = propertyValue as System.Collections.Generic.IDictionary<string, object>;
          if (_hsbcolor != null)
          {
            try
            {
              int _hue = System.Convert.ToInt32(_hsbcolor["Hue"]);
              int _sat = System.Convert.ToInt32(_hsbcolor["Saturation"]);

              string _rgb = ColorConversion.HsvToHex((double)_hue / 100.0, (double)_sat / 100.0, 100.0 / 100.0);
              _subscriber.RawColor(_rgb);

              continue;
            }
            catch
            {
              _subscriber.RawColor("Unknown");
              continue;
            }
          }
        }

        string _value = propertyValue as string;
        if (_value != null)
        {
          _subscriber.SetText(_value);
          continue;
        }

        // Type checks run in order; any other value falls through to its string form, or null.
        if (propertyValue is double)
        {
          double _d = (double)propertyValue;
          _subscriber.SetValue(_d);
          continue;
        }

        Array _array = propertyValue as Array;
        if (_array != null)
        {
          _subscriber.SetList(_array);
          continue;
        }

        if (propertyValue is System.DateTime)
        {
          System.DateTime _datetime = (System.DateTime)propertyValue;
          _subscriber.SetStamp(_datetime);
          continue;
        }

        if (propertyValue is int)
        {
          int _integer = (int)propertyValue;
          _subscriber.SetInteger(_integer);
          continue;
        }

        _subscriber.RawColor(propertyValue != null ? propertyValue.ToString() : null);
      }
    }
  }

  internal void SetSubscribers(PluginDeviceAdapter[] subscribers)
  {
    _Subscribers = subscribers;
  }
}
