using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace AlveMex.Communication
{
/// <summary>
/// Holds the last known light state; each field is null while the bridge has not reported it.
/// </summary>
internal class HueLight
{
  int? _brightness;
  readonly HueBridge _device;
  string _colorHex;
  int? _colorTemperature;
  string _effect;
  readonly string _id;
  bool? _on;
  bool? _reachable;
  readonly List<HueVariable> _stateItems;

  public HueLight(HueBridge device, string id)
  {
    _device = device;
    _id = id;

    _stateItems = new List<HueVariable>();
  }

  public string Id => _id;

  public List<HueVariable> Variables => _stateItems;

  public int? GetBrightness()
  {
    return _brightness;
  }

  public void SetBrightness(int? value)
  {
    _brightness = value;
  }

  public HueBridge GetDevice()
  {
    return _device;
  }

  public string GetColorHex()
  {
    return _colorHex;
  }

  public void SetColorHex(string value)
  {
    _colorHex = value;
  }

  public int? GetColorTemperature()
  {
    return _colorTemperature;
  }

  public void SetColorTemperature(int? value)
  {
    _colorTemperature = value;
  }

  public string GetEffect()
  {
    return _effect;
  }

  public void SetEffect(string value)
  {
    _effect = value;
  }

  public string GetUniqueId()
  {
    return _id;
  }

  public bool? GetIsOn()
  {
    return _on;
  }

  public void SetIsOn(bool? value)
  {
    _on = value;
  }

  public bool? GetIsReachable()
  {
    return _reachable;
  }

  public void SetIsReachable(bool? value)
  {
    _reachable = value;
  }

  public List<HueVariable> GetStateItems()
  {
    return _stateItems;
  }

  /// <summary>
  /// Every field is overwritten on each load, so a key absent from the JSON clears the previous
  /// value.
  /// </summary>
  public void LoadStateData(JObject deserializedObject)
  {
    this.SetIsOn((bool?)deserializedObject["on"]);
    this.SetBrightness((int?)deserializedObject["bri"]);
    this.SetEffect((string)deserializedObject["effect"]);
    this.SetIsReachable((bool?)deserializedObject["reachable"]);

    var hue = deserializedObject["hue"];
    var sat = deserializedObject["sat"];
    // Colour is set only when both hue and sat are present. Hue is scaled from 0..65535 and sat
    // from 0..254, with full brightness, so hue 0 and sat 254 gives "#FF0000".
    if(hue != null && sat != null)
    {
      this.SetColorHex(ColorConverter.HsvToHex((double)((double)hue / 65535.0), (double)((double)sat / 254.0), 1));
    } else
    {
      this.SetColorHex(null);
    }

    var ct = deserializedObject["ct"];
    if(ct != null)
    {
      double d = (double)((double)ct);
      // Maps ct linearly onto kelvin: ct 500 gives 2000 K and ct 153 gives 6500 K.
      var kelvin = (int)((4500d * (d - 500d)) / -347d + 2000d);
      this.SetColorTemperature(kelvin);
    } else
    {
      this.SetColorTemperature(null);
    }
  }

  /// <summary>
  /// Pushes the current state to each bound item as a string; booleans are lowercased, giving
  /// "true" or "false", and null values are passed through as null.
  /// </summary>
  public virtual void UpdateVariables()
  {
    foreach(var task in GetStateItems())
    {
      switch(task.Attribute)
      {
      case AlveMex.Data.HueAttribute.brightness:
        task.SetVariable(GetBrightness() == null ? null : GetBrightness().ToString());
        break;
      case AlveMex.Data.HueAttribute.effect:
        task.SetVariable(GetEffect());
        break;
      case AlveMex.Data.HueAttribute.color_temperature:
        task.SetVariable(GetColorTemperature() == null ? null : GetColorTemperature().ToString());
        break;
      case AlveMex.Data.HueAttribute.color:
        task.SetVariable(GetColorHex());
        break;
      case AlveMex.Data.HueAttribute.power:
        task.SetVariable(GetIsOn() == null ? null : GetIsOn().ToString().ToLower());
        break;
      case AlveMex.Data.HueAttribute.reachable:
        task.SetVariable(GetIsReachable() == null ? null : GetIsReachable().ToString().ToLower());
        break;
      }
    }
  }
}
}
