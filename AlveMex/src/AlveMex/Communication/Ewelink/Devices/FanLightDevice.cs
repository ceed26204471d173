/*
 * Models a combined fan and light as two device objects, the light on outlet 0 and the fan on
 * outlet 1. LoadState parses device JSON into the cached lightState, fanState and fanSpeed fields,
 * and notes which format the device uses. The change-request methods build outgoing JSON from
 * those cached fields, so a request leaves the states it does not touch as they were.
 * OnSuccessfulChangeRequest writes each accepted change back into the same fields, and
 * UpdateVariables copies them into Variables as switch values and Low/Medium/High/Off speed
 * labels.
 */
using AlveMex.AutoGen;
using AlveMex.AutoGen.Objects;
using System;
using System.Collections.Generic;
using AlveMex.App;
using AlveMex.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AlveMex.App.Views;
using Xamarin.Forms.Extended;
using Xamarin.Essentials;
using Newtonsoft.Json.Linq;
using System.Collections;
using Device = AlveMex.Data.Device;

namespace AlveMex.Communication
{
/// <summary>
/// Speaks two JSON formats. One is a "switches" array with outlet 0 for the light, 1 for the fan,
/// and 2 and 3 encoding speed. The other is a "light"/"fan"/"speed" object, chosen once LoadState
/// sees those keys.
/// </summary>
internal sealed class FanLightDevice : EwelinkDevice
{
    /// <summary>
    /// Speed level 1 to 3 as decoded by LoadState; it stays 0 until a speed has been read or set.
    /// </summary>
    private int fanSpeed;
    private string lightState;
    private string fanState;
    /// <summary>
    /// Set by LoadState when a "light", "fan" or "speed" key appears; nothing here sets it back to
    /// false.
    /// </summary>
    private bool usesFanLightFormat;

    public FanLightDevice(string deviceId, string deviceKey, EwelinkUiid uiid)
      : base(deviceId, deviceKey, uiid)
    {
    }

    public bool IsSupported => true;

    /// <summary>
    /// The object ids use outlet numbers 0 and 1, which match the outlet checks in the request and
    /// update methods below.
    /// </summary>
    internal override IEnumerable<Data.Device> CreateDeviceObjects()
    {
        // Outlet 0 is the light, outlet 1 the fan.
        var light = new DeviceBuilder(CreateDeviceObjectId(0));
        light.Name = Name;
        light.IsSwitch = true;
        light.SwitchType = SwitchType.Light;
        yield return light.Build();
        var fan = new DeviceBuilder(CreateDeviceObjectId(1));
        fan.Name = Name + " Fan";
        fan.IsSwitch = true;
        fan.IsFanSpeed = true;
        fan.SwitchType = SwitchType.Switch;
        yield return fan.Build();
    }

    internal override JObject GetLocalChangeRequestParams(string id, int outlet, string propertyName, string value)
    {
      // Until the keyed format has been seen, requests use the base class's format.
      if (!this.usesFanLightFormat)
        return base.GetLocalChangeRequestParams(id, outlet, propertyName, value);
      if (outlet == 0)
      {
        if (propertyName == "switch")
          return new JObject()
          {
            ["light"] = value
          };
        throw new NotSupportedException();
      }
      if (outlet == 1)
      {
        switch (propertyName)
        {
          case "switch":
            return new JObject()
            {
              ["fan"] = value
            };
          // "Off" only switches the fan off and sends no speed; any other value breaks out to the
          // speed checks below.
          case "fanSpeed":
            if (value == "Off")
              return new JObject()
              {
                ["fan"] = "off"
              };
            break;
          default:
            throw new NotSupportedException();
        }
        // Each named speed also turns the fan on, so one request both starts the fan and sets its
        // level.
        if (value == "Low")
          return new JObject()
          {
            ["fan"] = "on",
            ["speed"] = 1
          };
        if (value == "Medium")
          return new JObject()
          {
            ["fan"] = "on",
            ["speed"] = 2
          };
        if (value == "High")
          return new JObject()
          {
            ["fan"] = "on",
            ["speed"] = 3
          };
        throw new NotSupportedException();
      }
      throw new NotSupportedException();
    }

    internal override JObject GetChangeRequestParams(string id, int outlet, string propertyName, string value)
    {
      // The switches format sends all four outlets, so outlets this request does not change are
      // re-sent from cached state.
      string light = this.lightState;
      string fan = this.fanState;
      string outlet2;
      string outlet3;
      // Speed is encoded in outlets 2 and 3, for example speed 2 gives 2=on and 3=off. An unknown
      // speed, such as 0 before any LoadState, encodes as off/off, which LoadState reads back as
      // speed 1.
      switch (this.fanSpeed)
      {
        case 1:
          outlet2 = "off";
          outlet3 = "off";
          break;
        case 2:
          outlet2 = "on";
          outlet3 = "off";
          break;
        case 3:
          outlet2 = "off";
          outlet3 = "on";
          break;
        default:
          outlet2 = "off";
          outlet3 = "off";
          break;
      }
      if (outlet == 0)
      {
        if (propertyName == "switch")
          return this.BuildSwitches(value, fan, outlet2, outlet3);
        throw new NotSupportedException();
      }
      if (outlet == 1)
      {
        switch (propertyName)
        {
          case "switch":
            return this.BuildSwitches(light, value, outlet2, outlet3);
          case "fanSpeed":
            // Turning the fan off keeps the current speed bits, so the stored speed is still there
            // when the fan is switched on again.
            if (value == "Off")
              return this.BuildSwitches(light, "off", outlet2, outlet3);
            break;
          default:
            throw new NotSupportedException();
        }
        // For example, "Medium" sends [light, on, on, off] for outlets 0 to 3.
        if (value == "Low")
          return this.BuildSwitches(light, "on", "off", "off");
        if (value == "Medium")
          return this.BuildSwitches(light, "on", "on", "off");
        if (value == "High")
          return this.BuildSwitches(light, "on", "off", "on");
        throw new NotSupportedException();
      }
      throw new NotSupportedException();
    }

    /// <summary>
    /// Returns {"switches":[...]} with one entry for each outlet, in order 0 to 3.
    /// </summary>
    private JObject BuildSwitches(string outlet0, string outlet1, string outlet2, string outlet3)
    {
      JArray jarray = new JArray();
      jarray.Add(new JObject()
      {
        ["switch"] = outlet0,
        ["outlet"] = 0
      });
      jarray.Add(new JObject()
      {
        ["switch"] = outlet1,
        ["outlet"] = 1
      });
      jarray.Add(new JObject()
      {
        ["switch"] = outlet2,
        ["outlet"] = 2
      });
      jarray.Add(new JObject()
      {
        ["switch"] = outlet3,
        ["outlet"] = 3
      });
      return new JObject()
      {
        ["switches"] = jarray
      };
    }

    internal override void LoadState(JObject json)
    {
      base.LoadState(json);
      JToken switchesToken;
      // A switches array is handled on its own and returns early, so it never sets
      // usesFanLightFormat.
      if (json.TryGetValue("switches", out switchesToken) && switchesToken is JArray switches)
      {
        Dictionary<int, string> outletStates = new Dictionary<int, string>();
        foreach (JToken entry in switches)
        {
          int index = (int) entry["outlet"];
          string state = (string) entry["switch"];
          // If an outlet appears more than once, the last entry wins.
          outletStates[index] = state;
        }
        string light;
        if (outletStates.TryGetValue(0, out light))
          this.lightState = light;
        string fan;
        if (outletStates.TryGetValue(1, out fan))
          this.fanState = fan;
        string outlet2;
        string outlet3;
        // Both outlets 2 and 3 are needed. A missing outlet, or on/on, leaves fanSpeed as it was.
        if (outletStates.TryGetValue(2, out outlet2) && outletStates.TryGetValue(3, out outlet3))
        {
          if (outlet2 == "off" && outlet3 == "off")
          {
            this.fanSpeed = 1;
            return;
          }
          if (outlet2 == "on" && outlet3 == "off")
          {
            this.fanSpeed = 2;
            return;
          }
          if (outlet2 == "off" && outlet3 == "on")
          {
            this.fanSpeed = 3;
            return;
          }
        }
        return;
      }
      JToken lightToken;
      if (json.TryGetValue("light", out lightToken))
      {
        // Any one of the three keys is enough to switch to the keyed format.
        this.usesFanLightFormat = true;
        this.lightState = (string) lightToken;
      }
      JToken fanToken;
      if (json.TryGetValue("fan", out fanToken))
      {
        this.usesFanLightFormat = true;
        this.fanState = (string) fanToken;
      }
      JToken speedToken;
      if (!json.TryGetValue("speed", out speedToken))
        return;
      this.usesFanLightFormat = true;
      // Expected to be 1 to 3. Any other number leaves UpdateVariables showing no speed label.
      this.fanSpeed = (int) speedToken;
    }

    /// <summary>
    /// Mirrors a sent value into local state so UpdateVariables shows it without a new LoadState.
    /// </summary>
    internal override void OnSuccessfulChangeRequest(string id, int outlet, string propertyName, string value)
    {
      base.OnSuccessfulChangeRequest(id, outlet, propertyName, value);
      // Values that are not recognised fall through without changing any cached state.
      if (outlet == 0)
      {
        if (propertyName != "switch")
          return;
        this.lightState = value;
      }
      else
      {
        if (outlet != 1)
          return;
        switch (propertyName)
        {
          case "switch":
            this.fanState = value;
            return;
          case "fanSpeed":
            // "Off" sets only fanState and keeps fanSpeed, in the same way as the switches request
            // path.
            if (!(value == "Off"))
            {
              if (value == "Low")
              {
                this.fanState = "on";
                this.fanSpeed = 1;
                return;
              }
              if (value == "Medium")
              {
                this.fanState = "on";
                this.fanSpeed = 2;
                return;
              }
              if (value == "High")
              {
                this.fanState = "on";
                this.fanSpeed = 3;
                return;
              }
              return;
            }
            this.fanState = "off";
            return;
          default:
            return;
        }
      }
    }

    internal override void UpdateVariables()
    {
      // The base class runs first, and the loop then sets the values this device keeps itself.
      base.UpdateVariables();
      foreach (EwelinkVariable property in Variables)
      {
        if (property.Channel == 0)
        {
          if (property.Attribute == "switch")
            property.SetVariable(this.lightState);
        }
        else if (property.Channel == 1)
        {
          switch (property.Attribute)
          {
            case "switch":
              property.SetVariable(this.fanState);
              continue;
            case "fanSpeed":
              // Any fanState other than exactly "on", including null before any load, shows the
              // speed as "Off".
              if (!(this.fanState == "on"))
              {
                property.SetVariable("Off");
                continue;
              }
              switch (this.fanSpeed)
              {
                case 1:
                  property.SetVariable("Low");
                  continue;
                case 2:
                  property.SetVariable("Medium");
                  continue;
                case 3:
                  property.SetVariable("High");
                  continue;
                default:
                  continue;
              }
            default:
              continue;
          }
        }
      }
    }
}
}
