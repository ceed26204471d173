/*
 * Holds the local state of one hub device as a list of HubitatVariable entries, and turns
 * requested values into hub command strings. Incoming data arrives either as a full JSON snapshot
 * through ApplyJson, which also marks the device loaded and records whether it offers a pause
 * command, or as single attribute events through SetAttribute. Both paths funnel into UpdateValue,
 * which writes the matching non-timestamp variables and keeps the derived color hex in step with
 * hue and saturation. Timestamp variables are filled separately by ApplyTimestamps, or stamped
 * with the current UTC time when SetAttribute changes their attribute. GetCommands goes the other
 * way, mapping a variable's capability and a target value to one or two command paths, while Reset
 * clears the timing fields and the loaded flag so the next snapshot counts as a first load.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace AlveMex.Communication
{

internal sealed class HubitatDevice
{
    /// <summary>
    /// Unit string taken from the deviceTemperatureUnit attribute; it is copied onto the
    /// temperature attributes only while the device is not yet loaded.
    /// </summary>
    private string temperatureUnit;
    private readonly string name;
    private readonly List<HubitatVariable> attributes;
    /// <summary>
    /// Set by ApplyJson and cleared by Reset; UpdateValue checks it so that the temperature unit is
    /// applied only before a load completes.
    /// </summary>
    private bool loaded;
    /// <summary>
    /// These times use local time (DateTime.Now) and return to DateTime.MinValue after Reset.
    /// lastRequested is stamped by every GetCommands call, and lastRefreshed is stamped by
    /// MarkRefreshed.
    /// </summary>
    private DateTime lastUpdated;
    private DateTime lastRequested;
    private DateTime lastRefreshed;
    /// <summary>
    /// True when the last snapshot's command list contained "pause"; GetCommands uses it to choose
    /// between pause and stop for window shades.
    /// </summary>
    private bool available;
    /// <summary>
    /// Last hue and saturation seen from the hub, divided by 100 before color conversion. Both
    /// start at 100, so the first color hex uses full hue and saturation until real values arrive.
    /// </summary>
    private double hue = 100.0;
    private double saturation = 100.0;

    public HubitatDevice(string name)
    {
        this.name = name;
        this.attributes = new List<HubitatVariable>();
    }

    public string GetName()
    {
        return this.name;
    }

    public List<HubitatVariable> GetAttributes()
    {
        return this.attributes;
    }

    public bool IsLoaded()
    {
        return this.loaded;
    }

    private void SetLoaded(bool value)
    {
        this.loaded = value;
    }

    public DateTime GetLastUpdated()
    {
        return this.lastUpdated;
    }

    private void SetLastUpdated(DateTime value)
    {
        this.lastUpdated = value;
    }

    public DateTime GetLastRequested()
    {
        return this.lastRequested;
    }

    private void SetLastRequested(DateTime value)
    {
        this.lastRequested = value;
    }

    public DateTime GetLastRefreshed()
    {
        return this.lastRefreshed;
    }

    private void SetLastRefreshed(DateTime value)
    {
        this.lastRefreshed = value;
    }

    public bool IsAvailable()
    {
        return this.available;
    }

    private void SetAvailable(bool value)
    {
        this.available = value;
    }

    /// <summary>
    /// Timestamp and regular variables count alike; an empty attribute list gives false.
    /// </summary>
    public bool HasAnyValue()
    {
        foreach (var device in this.GetAttributes())
        {
            if (device.VariableValue != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Looks only at timestamp variables. One with a value whose TypedValue is not a DateTime makes
    /// the result true, while DateTime values and null values are passed over.
    /// </summary>
    public bool HasControllableValue()
    {
        foreach (var device in this.GetAttributes())
        {
            if (device.GetIsTimestamp())
            {
                if (device.VariableValue != null)
                {
                    var current = device.TypedValue;
                    if (current is DateTime?)
                    {
                        continue;
                    }
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Brightness is fixed at 1.0, so the hex depends only on hue and saturation; with the
    /// defaults, the converter receives 1.0 and 1.0. Any exception from the converter yields null,
    /// which UpdateValue then stores in the color variable.
    /// </summary>
    private string GetColorHex()
    {
        try
        {
            return ColorConverter.HsvToHex(this.hue / 100.0, this.saturation / 100.0, 1.0);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Returns one command path, or two for ColorControl, where hue and saturation need separate
    /// calls. Unrecognised values for AudioMute, Lock, Valve and WindowShade throw
    /// InvalidOperationException, and int.Parse or double.Parse throw on malformed numbers.
    /// </summary>
    public IEnumerable<string> GetCommands(HubitatVariable variable, string value)
    {
        // Stamped before any branch, so the request time is recorded even when the mapping later
        // throws.
        this.SetLastRequested(DateTime.Now);
        string command = null;
        string capability;
        string secondCommand = null;
        capability = variable.GetCapability();
        // MediaControl values are translated by MapMediaCommand and Command values are sent
        // unchanged; both return before the switch below.
        if (capability == "MediaControl")
        {
            string[] array = new string[1];
            array[0] = this.MapMediaCommand(value);
            return array;
        }
        if (capability == "Command")
        {
            string[] array = new string[1];
            array[0] = value;
            return array;
        }
        switch (capability)
        {
            case "Alarm":
                command = value;
                break;

            case "AudioMute":
                if (value == "muted")
                {
                    command = "mute";
                    break;
                }
                if (value == "unmuted")
                {
                    command = "unmute";
                    break;
                }
                throw new InvalidOperationException();

            case "AudioVolume":
                // int.Parse uses the current culture and rejects fractions, so "42" gives
                // setVolume/42 but "42.5" throws.
                command = string.Format("setVolume/{0}", int.Parse(value));
                break;

            case "ColorControl":
                double parsedHue;
                double parsedSaturation;
                double parsedValue;
                // The hex is split into hue and saturation fractions, which are scaled by 100 and
                // truncated, so a hue of 0.337 becomes setHue/33. The brightness component is
                // discarded.
                ColorConverter.HexToHsv(value, out parsedHue, out parsedSaturation, out parsedValue);
                command = string.Format("setHue/{0}", (int)(parsedHue * 100.0));
                secondCommand = string.Format("setSaturation/{0}", (int)(parsedSaturation * 100.0));
                break;

            case "ColorTemperature":
                command = string.Format("setColorTemperature/{0}", int.Parse(value));
                break;

            case "DoorControl":
                if (value == "open")
                {
                    command = "open";
                    break;
                }
                if (value == "closed")
                {
                    command = "close";
                    break;
                }
                // Any door value other than open or closed is forwarded unchanged rather than
                // rejected.
                command = value;
                break;

            case "Lock":
                if (value == "locked")
                {
                    command = "lock";
                    break;
                }
                if (value == "unlocked")
                {
                    command = "unlock";
                    break;
                }
                throw new InvalidOperationException();

            case "MediaPlayback":
                command = value;
                break;

            case "Switch":
                command = value;
                break;

            case "SwitchLevel":
                command = string.Format("setLevel/{0}", int.Parse(value));
                break;

            case "ThermostatCoolingSetpoint":
                // The value is parsed with the current culture and written back with the invariant
                // one, so the path always carries a dot decimal; for example, 21.5 gives
                // setCoolingSetpoint/21.5.
                command = "setCoolingSetpoint/" + double.Parse(value).ToString(CultureInfo.InvariantCulture);
                break;

            case "ThermostatFanMode":
                command = "setThermostatFanMode/" + value;
                break;

            case "ThermostatHeatingSetpoint":
                command = "setHeatingSetpoint/" + double.Parse(value).ToString(CultureInfo.InvariantCulture);
                break;

            case "ThermostatMode":
                command = "setThermostatMode/" + value;
                break;

            case "TvChannel":
                command = "setTvChannel/" + value;
                break;

            case "Valve":
                if (value == "open")
                {
                    command = "open";
                    break;
                }
                if (value == "closed")
                {
                    command = "close";
                    break;
                }
                throw new InvalidOperationException();

            case "WindowShade":
                if (value == "open")
                {
                    command = "open";
                    break;
                }
                if (value == "closed")
                {
                    command = "close";
                    break;
                }
                if (value == "pause")
                {
                    // Devices whose last snapshot listed no pause command get stop instead.
                    command = (this.IsAvailable() ? "pause" : "stop");
                    break;
                }
                if (value == "stop")
                {
                    command = "stop";
                    break;
                }
                throw new InvalidOperationException();

            default:
                // Builds "set" plus the capitalised attribute name, so attribute speed with value
                // high gives setSpeed/high. An empty attribute name throws when its first
                // character is read.
                string attribute = variable.GetAttribute();
                command = string.Concat(new object[]
                {
                    "set",
                    char.ToUpperInvariant(attribute[0]),
                    attribute.Substring(1),
                    "/",
                    value
                });
                break;
        }
        // secondCommand is assigned only in the ColorControl branch, so every other capability
        // yields a single command.
        if (secondCommand == null)
        {
            return new string[] { command };
        }
        return new string[] { command, secondCommand };
    }

    /// <summary>
    /// Maps media command names to hub commands. The pass-through group only lowers the first
    /// letter, so VolumeUp becomes volumeUp, and any unlisted name throws NotSupportedException.
    /// </summary>
    private string MapMediaCommand(string command)
    {
        switch (command)
        {
            case "Mute":
                return "mute";
            case "PowerOn":
                return "on";
            case "PowerOff":
                return "off";
            case "SkipBackward":
                return "previousTrack";
            case "SkipForward":
                return "nextTrack";
            case "ChannelUp":
            case "ChannelDown":
            case "VolumeUp":
            case "VolumeDown":
            case "Stop":
            case "Pause":
            case "Play":
                return string.Concat(new object[]
                {
                    char.ToLower(command[0]),
                    command.Substring(1)
                });
            default:
                throw new NotSupportedException();
        }
    }

    private bool IsColorAttribute(HubitatVariable variable)
    {
        // Only the color attribute of ColorControl is recomputed from the stored hue and
        // saturation.
        return variable.GetCapability() == "ColorControl" && variable.GetAttribute() == "color";
    }

    /// <summary>
    /// Attributes listed here are parsed to double by SetAttribute; all others are stored as text.
    /// </summary>
    private bool IsNumericAttribute(string attribute)
    {
        switch (attribute)
        {
            case "lqi":
            case "rssi":
            case "battery":
            case "carbonDioxide":
            case "checkInterval":
            case "colorTemperature":
            case "pushed":
            case "held":
            case "doubleTapped":
            case "voltage":
            case "energy":
            case "power":
            case "humidity":
            case "illuminance":
            case "level":
            case "position":
            case "goal":
            case "steps":
            case "pressure":
            case "codeLength":
            case "maxCodes":
            case "temperature":
            case "coolingSetpoint":
            case "heatingSetpoint":
            case "thermostatSetpoint":
            case "numberOfButtons":
            case "pH":
            case "hue":
            case "saturation":
            case "soundPressureLevel":
            case "ultravioletIndex":
            case "timeRemaining":
            case "channel":
            case "volume":
            case "released":
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Handles a single attribute event. trackData is unpacked into its AudioTrackData variables
    /// and skips the timestamp update below.
    /// </summary>
    public void SetAttribute(string attribute, string text)
    {
        if (attribute == "trackData")
        {
            this.ApplyTrackData(text);
            return;
        }
        object value;
        if (this.IsNumericAttribute(attribute) && text != null)
        {
            double num;
            // Invariant culture with NumberStyles.Number accepts a dot decimal and group
            // separators, so "1,234.5" becomes 1234.5. Unparseable text is stored as the marker
            // string FORMAT_ERROR rather than dropped.
            if (double.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out num))
            {
                value = num;
            }
            else
            {
                value = "FORMAT_ERROR";
            }
        }
        else
        {
            value = text;
        }
        this.UpdateValue(attribute, value);
        // Every timestamp variable tied to this attribute receives the current UTC time, since no
        // event time is passed in.
        foreach (var dev in from v in this.GetAttributes()
                            where v.GetIsTimestamp() && v.GetAttribute() == attribute
                            select v)
        {
            dev.SetVariable(DateTime.UtcNow);
        }
    }

    /// <summary>
    /// Each timestamp variable takes the date from the first entry whose name equals its attribute.
    /// Variables with no match, a null date or a date that fails to convert keep their previous
    /// value.
    /// </summary>
    public void ApplyTimestamps(JArray timestamps)
    {
        foreach (var dev in from d in this.GetAttributes()
                            where d.GetIsTimestamp()
                            select d)
        {
            var jToken = (from entry in timestamps
                          where (string)entry["name"] == dev.GetAttribute()
                          select entry).FirstOrDefault<JToken>();
            if (jToken != null)
            {
                try
                {
                    var dateTime = (DateTime?)jToken["date"];
                    if (dateTime != null)
                    {
                        dev.SetVariable(dateTime);
                    }
                }
                catch
                {
                }
            }
        }
    }

    /// <summary>
    /// Applies a full device snapshot. Numeric JSON values are stored as double so that hue and
    /// saturation updates take effect, and everything else is stored as text; unlike SetAttribute,
    /// this does not touch timestamp variables.
    /// </summary>
    public void ApplyJson(JObject jObject)
    {
        var jArray = jObject["attributes"] as JArray;
        if (jArray != null)
        {
            foreach (JToken current in jArray)
            {
                string attributeName = (string)current["name"];
                JToken currentValue = current["currentValue"];
                if (attributeName == "trackData")
                {
                    this.ApplyTrackData((currentValue != null) ? currentValue.ToString() : null);
                }
                else if (currentValue != null && (currentValue.Type == JTokenType.Integer || currentValue.Type == JTokenType.Float))
                {
                    this.UpdateValue(attributeName, (double)currentValue);
                }
                else
                {
                    this.UpdateValue(attributeName, (currentValue != null) ? currentValue.ToString() : null);
                }
            }
        }
        {
            // Availability changes only when a commands array is present. The update time and
            // loaded flag are set in either case, after all attributes have been applied, so a
            // deviceTemperatureUnit in this snapshot still sees the device as not loaded.
            var jarr = jObject["commands"] as JArray;
            if (jarr != null)
            {
                bool pauseAvailable;
                pauseAvailable = (from command in jarr
                     where ((command != null) ? command.ToString() : null) == "pause"
                     select command).Any<JToken>();
                this.SetAvailable(pauseAvailable);
            }
            this.SetLastUpdated(DateTime.Now);
            this.SetLoaded(true);
        }
    }

    /// <summary>
    /// Clearing the loaded flag lets the next ApplyJson apply the temperature unit again. Attribute
    /// values, hue, saturation and availability are kept.
    /// </summary>
    public void Reset()
    {
        this.SetLastRequested(DateTime.MinValue);
        this.SetLastUpdated(DateTime.MinValue);
        this.SetLastRefreshed(DateTime.MinValue);
        this.SetLoaded(false);
    }

    public void MarkRefreshed()
    {
        this.SetLastRefreshed(DateTime.Now);
    }

    /// <summary>
    /// Central write path for attribute values. Special names update fields first; then every
    /// non-timestamp variable with the same attribute gets the value as text, so a double 42
    /// becomes "42".
    /// </summary>
    private void UpdateValue(string attribute, object value)
    {
        bool colorChanged = false;
        // The unit is stored on each report, but it is copied onto variables only before the first
        // completed load.
        if (attribute == "deviceTemperatureUnit")
        {
            this.temperatureUnit = ((value != null) ? value.ToString() : null);
            if (!string.IsNullOrEmpty(this.temperatureUnit) && !this.IsLoaded())
            {
                this.ApplyTemperatureUnit();
            }
        }
        else if (attribute != "hue")
        {
            // Hue and saturation count only when the value is a double. Text values leave the
            // stored color untouched but are still written to matching variables below.
            if (attribute == "saturation")
            {
                if (value is double)
                {
                    this.saturation = (double)value;
                    colorChanged = true;
                }
            }
        }
        else if (value is double)
        {
            this.hue = (double)value;
            colorChanged = true;
        }
        foreach (var dev in from d in this.GetAttributes()
                            where !d.GetIsTimestamp()
                            select d)
        {
            if (dev.GetAttribute() == attribute)
            {
                dev.SetVariable((value != null) ? value.ToString() : null);
            }
            else if (colorChanged && this.IsColorAttribute(dev))
            {
                dev.SetVariable(this.GetColorHex());
            }
        }
    }

    /// <summary>
    /// Null or malformed JSON is swallowed and changes nothing. Recognised keys are routed to
    /// AudioTrackData variables; name and title both feed the title, so whichever comes later in
    /// the object wins, and unknown keys are skipped.
    /// </summary>
    private void ApplyTrackData(string json)
    {
        JObject jObject = null;
        try
        {
            jObject = JObject.Parse(json);
        }
        catch
        {
        }
        if (jObject != null)
        {
            foreach (JProperty current in jObject.Properties())
            {
                string propertyName = current.Name;
                if (propertyName != null)
                {
                    if (propertyName == "name" || propertyName == "title")
                    {
                        this.SetTrackValue("AudioTrackData.Title", (current.Value != null) ? current.Value.ToString() : null);
                    }
                    else
                    {
                        if (propertyName == "artist")
                        {
                            this.SetTrackValue("AudioTrackData.Artist", (current.Value != null) ? current.Value.ToString() : null);
                            continue;
                        }
                        if (propertyName == "album")
                        {
                            this.SetTrackValue("AudioTrackData.Album", (current.Value != null) ? current.Value.ToString() : null);
                            continue;
                        }
                        if (propertyName == "albumArtUrl")
                        {
                            this.SetTrackValue("AudioTrackData.AlbumArtUri", (current.Value != null) ? current.Value.ToString() : null);
                            continue;
                        }
                        if (propertyName == "station")
                        {
                            this.SetTrackValue("AudioTrackData.Station", (current.Value != null) ? current.Value.ToString() : null);
                            continue;
                        }
                        // audioSource and mediaSource both feed the source variable; any other key
                        // is ignored.
                        if (!(propertyName == "audioSource") && !(propertyName == "mediaSource"))
                        {
                            continue;
                        }
                        this.SetTrackValue("AudioTrackData.Source", (current.Value != null) ? current.Value.ToString() : null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes to non-timestamp variables whose attribute equals the given AudioTrackData name; when
    /// no such variable exists, the value is discarded.
    /// </summary>
    private void SetTrackValue(string attribute, string value)
    {
        foreach (var dev in from d in this.GetAttributes()
                            where !d.GetIsTimestamp()
                            select d)
        {
            if (dev.GetAttribute() == attribute)
            {
                dev.SetVariable((value != null) ? value.ToString() : null);
            }
        }
    }

    /// <summary>
    /// Visits all variables, timestamp ones included, but sets the stored unit only on the four
    /// temperature-valued attributes.
    /// </summary>
    private void ApplyTemperatureUnit()
    {
        foreach (var dev in this.GetAttributes())
        {
            string attribute = dev.GetAttribute();
            if (!string.IsNullOrEmpty(attribute))
            {
                if (!(attribute == "thermostatSetpoint") && !(attribute == "coolingSetpoint") && !(attribute == "heatingSetpoint") && !(attribute == "temperature"))
                {
                    continue;
                }
                dev.SetUnit(this.temperatureUnit);
            }
        }
    }
}
}
