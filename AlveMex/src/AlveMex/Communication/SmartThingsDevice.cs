/*
 * Keeps the live state of one SmartThings device component and converts values between SmartThings
 * JSON and the component's bound variables. LoadStatusJson reads a full status object in two
 * passes. The first pass points each variable at a fallback capability (musicPlayer or thermostat)
 * when the expected attribute is missing, and sets units. The second pass sends every attribute
 * through ProcessAttribute, which LoadEventJson also uses for single events. ProcessAttribute
 * caches hue, saturation, switch state and media command lists so derived variables can be rebuilt
 * when any input arrives. BuildCommand works in the other direction, and the timestamps drive the
 * CanRefresh throttling.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;

namespace AlveMex.Communication
{
  class SmartThingsDevice
  {
    /// <summary>
    /// Last reported switch value; GetMediaControlCommand reads it to choose what PowerToggle
    /// sends.
    /// </summary>
    private string _switch;
    /// <summary>
    /// Hue and saturation use a 0–100 scale; they are divided by 100 for HsvToHex. Both start at
    /// 100, so a color built before either is reported is fully saturated.
    /// </summary>
    private int _hue = 100;
    private int _saturation = 100;
    /// <summary>
    /// Command names derived from the capabilities present in the status, merged in
    /// GetSupportedMediaCommands with the two device-reported lists below.
    /// </summary>
    private string[] _mediaCommandConstants;
    private string[] _supportedPlaybackCommands;
    private string[] _supportedTrackControlCommands;

    public SmartThingsDevice(string id)
    {
      Variables = new List<SmartThingsVariable>();
      string deviceId, component;
      // The full id is split into device id and component; Component is written into every command
      // payload that BuildCommand produces.
      id.ParseDeviceInfo(out deviceId, out component);

      Id = id;
      DeviceId = deviceId;
      Component = component;
    }

    public string Id { get; }

    public string DeviceId { get; }

    public string Component { get; }

    public List<SmartThingsVariable> Variables { get; }

    public DateTime CommandTimestamp { get; private set; }

    public DateTime ErrorTimestamp { get; private set; }

    public DateTime StatusTimestamp { get; private set; }

    public bool IsStatusLoaded { get; private set; }

    /// <summary>
    /// True as soon as any variable has subscribers; an empty variable list gives false.
    /// </summary>
    public bool HasViewSubscribers
    {
      get
      {
        foreach (var variable in Variables)
          if (variable.HasSubscribers)
            return true;

        return false;
      }
    }

    /// <summary>
    /// Allows a refresh only when something is subscribed, the last error is over 180 s old and the
    /// last status is over 30 s old. For example, a status loaded 20 s ago gives false. Timestamps
    /// left at DateTime.MinValue pass both time checks at once.
    /// </summary>
    public bool CanRefresh
    {
      get
      {
        if (HasViewSubscribers &&
          (DateTime.Now.Subtract(ErrorTimestamp)).TotalSeconds > 180 &&
          (DateTime.Now.Subtract(StatusTimestamp)).TotalSeconds > 30)
          return true;
        else
          return false;
      }
    }

    /// <summary>
    /// Moving StatusTimestamp to MinValue makes the 30 s check in CanRefresh pass, so the next
    /// refresh is allowed if subscribers exist and the error window has passed.
    /// </summary>
    public void ClearStatusTimestamp()
    {
      StatusTimestamp = DateTime.MinValue;
    }

    /// <summary>
    /// Returns the device to its never-commanded, never-failed state; IsStatusLoaded stays false
    /// until the next LoadStatusJson.
    /// </summary>
    public void Reset()
    {
      CommandTimestamp = DateTime.MinValue;
      ErrorTimestamp = DateTime.MinValue;
      StatusTimestamp = DateTime.MinValue;
      IsStatusLoaded = false;
    }

    /// <summary>
    /// Takes capability, attribute and value from one event object and sends them down the same
    /// ProcessAttribute path as a status load, so events and full loads update variables the same
    /// way.
    /// </summary>
    public void LoadEventJson(JObject json, DateTime? timestamp)
    {
      string capability = (string)json["capability"];
      string attribute = (string)json["attribute"];
      JToken value = json["value"];

      ProcessAttribute(capability, attribute, value, timestamp);
    }

    /// <summary>
    /// mainComponents is keyed by capability name, and each attribute inside is an object with
    /// value, unit and timestamp. The remapping pass must run before the value pass; otherwise
    /// ProcessAttribute would match variables against capability names the status does not contain.
    /// </summary>
    public void LoadStatusJson(JObject mainComponents)
    {
      foreach (var variable in Variables)
      {
        var capability = variable.ActualCapability;
        var attribute = variable.ActualAttribute;
        // Variables with no capability or attribute are skipped in this pass.
        if (capability == null || attribute == null)
          continue;

        // The mediaControl/supportedMediaCommands variable is synthetic, so its list is built from
        // the capabilities present. For example, a status with audioMute and switch gives Mute,
        // Unmute, PowerOn, PowerOff, PowerToggle.
        if (capability == "mediaControl" && attribute == "supportedMediaCommands")
        {
          var values = new List<string>();
          foreach (var item in mainComponents.Properties())
          {
            switch (item.Name)
            {
              case "audioMute":
                values.Add("Mute");
                values.Add("Unmute");
                break;
              case "audioVolume":
                values.Add("VolumeUp");
                values.Add("VolumeDown");
                break;
              case "tvChannel":
                values.Add("ChannelUp");
                values.Add("ChannelDown");
                break;
              case "switch":
                values.Add("PowerOn");
                values.Add("PowerOff");
                values.Add("PowerToggle");
                break;
            }
          }
          _mediaCommandConstants = values.ToArray();
          // The device-reported lists are cleared so lists from an earlier load are not merged in.
          // The second pass refills them if mediaPlayback or mediaTrackControl attributes appear,
          // and then rebuilds the variable through GetSupportedMediaCommands.
          _supportedPlaybackCommands = null;
          _supportedTrackControlCommands = null;

          variable.SetVariable(_mediaCommandConstants);
        }
        else
        {
          // Null-conditional lookups give null rather than an exception when the capability or
          // attribute is absent.
          var actualAttributeData = mainComponents[capability]?[attribute];
          if (actualAttributeData == null)
          {
            switch (capability)
            {
              case "mediaPlayback" when (attribute == "playbackStatus"):
                actualAttributeData = mainComponents["musicPlayer"]?["status"];
                if (actualAttributeData != null)
                {
                  variable.ActualCapability = "musicPlayer";
                  variable.ActualAttribute = "status";
                }
                break;

              case "audioVolume" when (attribute == "volume"):
                actualAttributeData = mainComponents["musicPlayer"]?["level"];
                if (actualAttributeData != null)
                {
                  variable.ActualCapability = "musicPlayer";
                  variable.ActualAttribute = "level";
                }
                break;

              case "audioMute" when (attribute == "mute"):
                actualAttributeData = mainComponents["musicPlayer"]?["mute"];
                if (actualAttributeData != null)
                {
                  variable.ActualCapability = "musicPlayer";
                  variable.ActualAttribute = "mute";
                }
                break;

              // trackDescription is used as a whole value, so the field selector is cleared;
              // otherwise ProcessAttribute would look up a title field inside it.
              case "audioTrackData" when ((attribute == "audioTrackData") && (variable.ActualAttributeField == "title")):
                actualAttributeData = mainComponents["musicPlayer"]?["trackDescription"];
                if (actualAttributeData != null)
                {
                  variable.ActualCapability = "musicPlayer";
                  variable.ActualAttribute = "trackDescription";
                  variable.ActualAttributeField = null;
                }
                break;

              // Thermostat capabilities fall back to the combined thermostat capability and keep
              // the attribute name; for example, thermostatMode/thermostatMode becomes
              // thermostat/thermostatMode.
              case "thermostatMode":
              case "thermostatCoolingSetpoint":
              case "thermostatHeatingSetpoint":
              case "temperatureMeasurement":
              case "thermostatFanMode":
              case "thermostatOperatingState":
                actualAttributeData = mainComponents["thermostat"]?[attribute];
                if (actualAttributeData != null)
                {
                  variable.ActualCapability = "thermostat";
                  variable.ActualAttribute = attribute;
                }
                break;
            }
          }

          // SetUnit receives null when no attribute data was found under either the expected or
          // the fallback name.
          var unit = (string)actualAttributeData?["unit"];
          variable.SetUnit(unit);
        }
      }

      foreach (var component in mainComponents.Properties())
      {
        // Only object entries are capabilities with attributes; other entries are skipped.
        if (!(component.Value is JObject values))
          continue;

        foreach (var attribute in values.Properties())
        {
          var element = attribute?.Value;
          // Each attribute is expected to hold a value and, optionally, a timestamp.
          var value = element?["value"];

          DateTime? timestamp = null;

          // The cast throws when the timestamp token cannot convert to a date. That failure is
          // swallowed, so the attribute is still processed, with a null timestamp.
          try
          {
            timestamp = (DateTime?)element?["timestamp"];
          }
          catch { }

          // The component property name here is the capability name.
          ProcessAttribute(component.Name, attribute.Name, value, timestamp);
        }
      }

      // Records the load time that CanRefresh uses to enforce its 30 s interval.
      StatusTimestamp = DateTime.Now;
      IsStatusLoaded = true;
    }

    /// <summary>
    /// Capitalizes the first letter of each space-separated word and drops the spaces, so "auto"
    /// becomes "Auto" and "emergency heat" becomes "EmergencyHeat". A null item becomes an empty
    /// string, and the output always has the same length as the input.
    /// </summary>
    private string[] ConvertToHRArray(JArray json)
    {
      var items = new List<string>();
      foreach (var item in json)
      {
        var value = item?.ToString();
        var sb = new StringBuilder();
        bool applyUppercase = true;
        if (value != null)
        {
          foreach (char c in value)
          {
            if (c != ' ')
            {
              char newChar = applyUppercase ? char.ToUpper(c) : c;
              sb.Append(newChar);
              applyUppercase = false;
            }
            else
              applyUppercase = true;
          }
        }
        items.Add(sb.ToString());
      }
      return items.ToArray();
    }

    /// <summary>
    /// Updates the cached inputs of derived variables first, then walks all variables. An exact
    /// capability/attribute match receives the value. Otherwise, color and supportedMediaCommands
    /// variables are rebuilt when one of their inputs changed.
    /// </summary>
    private void ProcessAttribute(string capability, string attribute, JToken value, DateTime? timestamp)
    {
      bool colorChanged = false,
        supportedMediaCommandsChanged = false;

      switch (capability)
      {
        case "colorControl":
          switch (attribute)
          {
            case "hue":
              // A missing or non-integer hue becomes 0, and so does saturation below.
              _hue = (value != null && value.Type == JTokenType.Integer) ? (int)value : 0;
              colorChanged = true;
              break;
            case "saturation":
              _saturation = (value != null && value.Type == JTokenType.Integer) ? (int)value : 0;
              colorChanged = true;
              break;
          }
          break;
        case "mediaTrackControl" when (attribute == "supportedTrackControlCommands"):
          // A failed conversion is swallowed and the previous list stays, while a null value
          // clears it; the derived command list is rebuilt in either case.
          try
          {
            _supportedTrackControlCommands = value?.ToObject<string[]>();
          }
          catch { }
          supportedMediaCommandsChanged = true;
          break;
        case "mediaPlayback" when (attribute == "supportedPlaybackCommands"):
          try
          {
            _supportedPlaybackCommands = value?.ToObject<string[]>();
          }
          catch { }
          supportedMediaCommandsChanged = true;
          break;
        case "switch" when (attribute == "switch"):
          _switch = value?.ToString();
          break;
      }

      foreach (var variable in Variables)
        if (variable.ActualCapability == capability && variable.ActualAttribute == attribute)
        {
          // Timestamp variables take the attribute's timestamp rather than its value, and are
          // reset when no timestamp is present.
          if (variable.IsTimestamp)
          {
            if (timestamp.HasValue)
              variable.SetVariable(timestamp.Value);
            else
              variable.ResetVariable();
          }
          else if (value != null)
          {
            switch (value.Type)
            {
              case JTokenType.Object:
                // For object values, ActualAttributeField selects one property; a missing property
                // passes null.
                if (!string.IsNullOrEmpty(variable.ActualAttributeField))
                  variable.SetVariable(((JObject)value)[variable.ActualAttributeField]?.ToString());
                else
                  variable.SetVariable(value.ToString());
                break;
              case JTokenType.Array:
                // Only supportedThermostatModes arrays are turned into readable names; other
                // arrays are passed on as JSON text.
                if (variable.ActualAttribute == "supportedThermostatModes")
                  variable.SetVariable(ConvertToHRArray((JArray)value));
                else
                  variable.SetVariable(value.ToString());
                break;
              case JTokenType.Date:
                // Date tokens are passed as DateTime so the variable gets a typed value rather
                // than text.
                variable.SetVariable((DateTime)value);
                break;
              default:
                variable.SetVariable(value.ToString());
                break;
            }
          }
          else
            variable.ResetVariable();
        }
        else if (colorChanged && variable.ActualAttribute == "color")
          variable.SetVariable(ColorConverter.HsvToHex(_hue / 100.0, _saturation / 100.0, 1));
        else if (supportedMediaCommandsChanged && variable.ActualAttribute == "supportedMediaCommands")
          variable.SetVariable(GetSupportedMediaCommands());
    }

    /// <summary>
    /// Maps a synthetic media command name to its real capability and command. Up/down names get a
    /// lowercase first letter, so "VolumeUp" becomes audioVolume/volumeUp and "ChannelDown" becomes
    /// tvChannel/channelDown. Any other name throws NotSupportedException.
    /// </summary>
    private Tuple<string, string> GetMediaControlCommand(string value)
    {
      switch (value)
      {
        case "Mute":
          return new Tuple<string, string>("audioMute", "mute");
        case "Unmute":
          return new Tuple<string, string>("audioMute", "unmute");
        case "ChannelUp":
        case "ChannelDown":
          return new Tuple<string, string>("tvChannel", value[0].ToString().ToLower() + value.Substring(1));
        case "VolumeUp":
        case "VolumeDown":
          return new Tuple<string, string>("audioVolume", value[0].ToString().ToLower() + value.Substring(1));
        case "PowerOn":
          return new Tuple<string, string>("switch", "on");
        case "PowerOff":
          return new Tuple<string, string>("switch", "off");
        case "PowerToggle":
          // Sends "off" only when the last reported switch value was "on"; any other value,
          // including null, sends "on".
          return new Tuple<string, string>("switch", _switch == "on" ? "off" : "on");
        case "Stop":
        case "Play":
        case "Pause":
          return new Tuple<string, string>("mediaPlayback", value[0].ToString().ToLower() + value.Substring(1));
        case "SkipForward":
          return new Tuple<string, string>("mediaTrackControl", "nextTrack");
        case "SkipBackward":
          return new Tuple<string, string>("mediaTrackControl", "previousTrack");
        default:
          throw new NotSupportedException();
      }
    }

    /// <summary>
    /// Lists the capability-derived constants first, then the device-reported playback and track
    /// commands under display names, dropping entries that are not recognized. For example,
    /// constants [Mute, Unmute] with playback ["play","pause","seek"] give Mute, Unmute, Play,
    /// Pause.
    /// </summary>
    private string[] GetSupportedMediaCommands()
    {
      var commands = new List<string>();
      if (_mediaCommandConstants != null)
        commands.AddRange(_mediaCommandConstants);

      if (_supportedPlaybackCommands != null)
        foreach (var command in _supportedPlaybackCommands)
        {
          switch (command)
          {
            case "play":
              commands.Add("Play");
              break;
            case "pause":
              commands.Add("Pause");
              break;
            case "stop":
              commands.Add("Stop");
              break;
            case "fastForward":
              commands.Add("FastForward");
              break;
            case "rewind":
              commands.Add("Rewind");
              break;
          }
        }

      if (_supportedTrackControlCommands != null)
        foreach (var command in _supportedTrackControlCommands)
        {
          switch (command)
          {
            case "nextTrack":
              commands.Add("SkipForward");
              break;
            case "previousTrack":
              commands.Add("SkipBackward");
              break;
          }
        }

      return commands.ToArray();
    }

    /// <summary>
    /// Builds a {"commands":[{component, capability, command, arguments}]} payload that sets the
    /// variable to the given value. CommandTimestamp is recorded before any check, so it changes
    /// even when the method throws. Numeric values go through int.Parse or double.Parse, which
    /// throw on non-numeric text. Unmapped capabilities or states throw InvalidOperationException.
    /// </summary>
    public JObject BuildCommand(SmartThingsVariable variable, string value)
    {
      CommandTimestamp = DateTime.Now;

      string capability = variable.ActualCapability;
      string command = string.Empty;
      JArray arguments = new JArray();

      // Only the first letter is uppercased to pick the case, so "switchLevel" matches
      // "SwitchLevel". The payload keeps the original capability unless mediaControl replaces it.
      switch (capability[0].ToString().ToUpper() + capability.Substring(1))
      {
        case "AudioMute":
          command = "setMute";
          arguments.Add(value);
          break;
        case "AudioVolume":
          command = "setVolume";
          arguments.Add(int.Parse(value));
          break;
        case "Alarm":
          command = value;
          break;
        case "ColorControl":
          // The hex color is converted to HSV, then scaled to 0–100 and truncated, matching the
          // scale that ProcessAttribute reads back.
          double h, s, v;
          var colorArguments = new JObject();
          ColorConverter.HexToHsv(value, out h, out s, out v);
          colorArguments.Add("hue", (int)(h * 100));
          colorArguments.Add("saturation", (int)(s * 100));
          command = "setColor";
          arguments.Add(colorArguments);
          break;
        case "Lock":
          if (value == "locked")
            command = "lock";
          else if (value == "unlocked")
            command = "unlock";
          else
            throw new InvalidOperationException();
          break;
        // open and closed are state names that become commands; any other door value is sent as
        // the command unchanged.
        case "DoorControl":
          if (value == "open")
            command = "open";
          else if (value == "closed")
            command = "close";
          else
            command = value;
          break;
        case "Valve":
          if (value == "open")
            command = "open";
          else if (value == "closed")
            command = "close";
          else
            throw new InvalidOperationException();
          break;
        case "MediaControl":
          {
            var mediaControlCommand = GetMediaControlCommand(value);
            capability = mediaControlCommand.Item1;
            command = mediaControlCommand.Item2;
          }
          break;
        case "MediaPlayback":
          command = value;
          break;
        case "MediaPlaybackRepeat":
          command = "setPlaybackRepeatMode";
          arguments.Add(value);
          break;
        case "MediaPlaybackShuffle":
          command = "setPlaybackShuffle";
          arguments.Add(value);
          break;
        case "MediaPresets":
          command = "playPreset";
          arguments.Add(value);
          break;
        case "RobotCleanerMovement":
          command = "setRobotCleanerMovement";
          arguments.Add(value);
          break;
        case "RobotCleanerTurboMode":
          command = "setRobotCleanerTurboMode";
          arguments.Add(value);
          break;
        case "SecuritySystem":
          if (value == "disarmed")
            command = "disarm";
          else if (value == "armedAway")
          {
            command = "armAway";
            arguments.Add(false);
          }
          else if (value == "armedStay")
          {
            command = "armStay";
            arguments.Add(false);
          }
          else
            throw new InvalidOperationException();
          break;
        case "Switch":
          command = value;
          break;
        case "SwitchLevel":
          command = "setLevel";
          arguments.Add(int.Parse(value));
          break;
        case "MediaInputSource":
          command = "setInputSource";
          arguments.Add(value);
          break;
        case "TvChannel":
          command = "setTvChannel";
          arguments.Add(value);
          break;
        case "ThermostatFanMode":
          command = "setThermostatFanMode";
          arguments.Add(value);
          break;
        case "ThermostatMode":
          command = "setThermostatMode";
          arguments.Add(value);
          break;
        case "ThermostatHeatingSetpoint":
          command = "setHeatingSetpoint";
          arguments.Add(double.Parse(value));
          break;
        // The combined thermostat capability, set by the LoadStatusJson fallback, picks its
        // command by attribute.
        case "Thermostat":
          switch (variable.ActualAttribute)
          {
            case "coolingSetpoint":
              command = "setCoolingSetpoint";
              arguments.Add(double.Parse(value));
              break;
            case "heatingSetpoint":
              command = "setHeatingSetpoint";
              arguments.Add(double.Parse(value));
              break;
            case "thermostatMode":
              command = "setThermostatMode";
              arguments.Add(value);
              break;
            case "thermostatFanMode":
              command = "setThermostatFanMode";
              arguments.Add(value);
              break;
            default:
              throw new InvalidOperationException();
          }
          break;
        case "ThermostatCoolingSetpoint":
          command = "setCoolingSetpoint";
          arguments.Add(double.Parse(value));
          break;
        case "ColorTemperature":
          command = "setColorTemperature";
          arguments.Add(int.Parse(value));
          break;
        case "WindowShade":
          if (value == "open")
            command = "open";
          else if (value == "closed")
            command = "close";
          else if (value == "pause")
            command = "pause";
          else if (value == "stop")
            command = "stop";
          else
            throw new InvalidOperationException();
          break;
        // Covers the three musicPlayer fallbacks set in LoadStatusJson; for mute, the state names
        // muted/unmuted become the commands mute/unmute.
        case "MusicPlayer":
          switch (variable.ActualAttribute)
          {
            case "level":
              command = "setLevel";
              arguments.Add(int.Parse(value));
              break;
            case "mute":
              if (value == "muted")
                command = "mute";
              else if (value == "unmuted")
                command = "unmute";
              else
                throw new InvalidOperationException();
              break;
            case "status":
              command = value;
              break;
            default:
              throw new InvalidOperationException();
          }
          break;
        default:
          throw new InvalidOperationException();
      }

      var action = new JObject();
      // Component comes from the id given to the constructor.
      action.Add("component", Component);
      action.Add("capability", capability);
      action.Add("command", command);
      action.Add("arguments", arguments);

      return new JObject() { { "commands", new JArray(action) } };
    }

    public void SetError()
    {
      ErrorTimestamp = DateTime.Now;
    }
  }
}
