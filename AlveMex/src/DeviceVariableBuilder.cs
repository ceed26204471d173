/*
 * Turns every device in an application context into a flat list of variables that the rest of the
 * program looks up by dotted name. BuildVariables walks the devices and emits a fixed set of
 * property variables for each one. It then maps each capability string to one or more attribute
 * names and asks a virtual Create hook for the variable behind each name. Most base hooks return
 * null, which makes the private Add helpers skip that attribute, so a subclass yields variables
 * only for the hooks it overrides. Add gives each non-null variable a unit variable and a
 * composite AttributeStateVariable and names them all from the device name. All output collects in
 * the instance field m_Result, which holds a list only while one BuildVariables call runs, so a
 * build must finish before the next one starts on the same instance.
 */
using System;
using System.Collections.Generic;
using AlveMex.Data;

/// <summary>
/// Abstract base whose subclasses supply variables by overriding the Create hooks; the protected
/// constructor leaves creation to those subclasses.
/// </summary>
internal abstract class DeviceVariableBuilder
{
    /// <summary>
    /// Context of the build in progress. It is set at the start of each BuildVariables call so that
    /// overrides can read it while their hooks run, and it is not reset afterwards, so it keeps the
    /// last context built.
    /// </summary>
    protected ApplicationContext CurrentHub;
    /// <summary>
    /// Accumulator for the current build. It is a fresh list during BuildVariables and null outside
    /// it, so the Add helpers, which write to it directly, only work while that call is running.
    /// </summary>
    private List<BaseDeviceVariable> m_Result;

    protected DeviceVariableBuilder()
    {
    }

    /// <summary>
    /// Returns false unconditionally; it is not virtual, so every subclass gets this same answer.
    /// </summary>
    protected bool ShouldSkip()
    {
        return false;
    }

    /// <summary>
    /// Plain getter over m_Result; it is null whenever no build is running.
    /// </summary>
    private List<BaseDeviceVariable> Result()
    {
        return m_Result;
    }

    /// <summary>
    /// BuildVariables uses this to install a fresh list before the device loop and to drop it to
    /// null after copying the output.
    /// </summary>
    private void SetResult(List<BaseDeviceVariable> value)
    {
        m_Result = value;
    }

    /// <summary>
    /// int.TryParse leaves its out value at 0 whenever parsing fails, so failure and a real zero
    /// look the same: "42" gives 42, while "abc", null, "" or "99999999999" (beyond int range) all
    /// give 0.
    /// </summary>
    protected int ParseInt(string value)
    {
        int retValue;
        int.TryParse(value, out retValue);
        return retValue;
    }

    /// <summary>
    /// Dotted name used for every variable of a device, e.g. device Name "Kitchen" with attribute
    /// "Temperature" gives "Kitchen.Temperature". A null device name concatenates as empty, giving
    /// ".Temperature".
    /// </summary>
    protected string BuildQualifiedName(Device device, string attributeName)
    {
        return device.Name + "." + attributeName;
    }

    /// <summary>
    /// Hands the split to StringExtensions2.SplitAtFirst with the caller's separator character;
    /// what name and attributeName hold when the separator is absent depends on that helper.
    /// </summary>
    protected void SplitName(string input, out string name, out string attributeName, char splitter)
    {
        StringExtensions2.SplitAtFirst(input, out name, out attributeName, splitter);
    }

    /// <summary>
    /// Hook for the attribute names the device lists itself, as opposed to names chosen from
    /// capabilities; it gets the device id as well as the attribute name. Returning null, as here,
    /// means that attribute adds nothing.
    /// </summary>
    protected virtual BaseDeviceVariable CreateNamedVariable(Device device, string deviceId, string attributeName)
    {
        return null;
    }

    /// <summary>
    /// As with every hook that returns null in this class, a null here tells Add to emit nothing
    /// for the attribute, so a subclass need only override the capabilities it can serve.
    /// </summary>
    protected virtual BaseDeviceVariable CreateLqi(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateRssi(Device device)
    {
        return null;
    }

    /// <summary>
    /// Hooks typed RemappedVariable, such as this one, are passed to the same Add overloads as the
    /// BaseDeviceVariable hooks, so the narrower return type only limits what an override may
    /// return.
    /// </summary>
    protected virtual RemappedVariable CreateAcceleration(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateAirQuality(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateAlarm(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateHomeMode(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateAccuracy(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateAltitudeAccuracy(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateLastUpdateTime(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateLatitude(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateLongitude(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateSpeed(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateValue(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateSensor(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateLocation(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateLocationMode(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateSupportedLocationModes(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateSecuritySystemStatus(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateRobotCleanerMovement(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateRobotCleanerPowerMode(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateSupportedRobotCleanerPowerModes(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateSupportedSecuritySystemStates(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateBattery(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateBinary(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateTemperatureAlarm(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateOccupancy(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateButton(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateCarbonDioxide(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateCarbonMonoxideDetection(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateCarbonMonoxide(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateColor(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateColorTemperature(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateContact(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateCurrent(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateCommand(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateGroupCommand(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateValve(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreatePresence(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateWater(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateCoolingSetpoint(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateDoor(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateEnergy(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateFanSpeed(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateVoltage(Device device)
    {
        return null;
    }

    /// <summary>
    /// Private and never null, so an "Events" capability always yields an EventBrowser variable set
    /// whatever the subclass overrides; the result is a new LocalVariable on each call.
    /// </summary>
    private LocalVariable Events(Device device)
    {
        return new LocalVariable() { DefaultValue = "EventBrowser" };
    }

    /// <summary>
    /// Always yields the fixed MediaBrowser variable; a subclass can only add the companion from
    /// CreateMediaBrowserInternal, not replace this one.
    /// </summary>
    private LocalVariable MediaBrowser(Device device)
    {
        return new LocalVariable() { DefaultValue = "MediaBrowser" };
    }

    /// <summary>
    /// Optional companion to the fixed MediaBrowser variable; when an override returns non-null,
    /// BuildVariables adds it under the name "MediaBrowser_Internal".
    /// </summary>
    protected virtual BaseDeviceVariable CreateMediaBrowserInternal(Device device)
    {
        return null;
    }

    /// <summary>
    /// Same pattern as Events: a "MediaPlaybackQueue" capability always yields a PlaybackQueue
    /// variable set, with no hook to change it.
    /// </summary>
    private LocalVariable MediaPlaybackQueue(Device device)
    {
        return new LocalVariable() { DefaultValue = "PlaybackQueue" };
    }

    protected virtual BaseDeviceVariable CreatePower(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreatePowerSource(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateSmoke(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateHeatingSetpoint(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateHumidity(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateLevel(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateLock(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateMotion(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateMute(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreatePressure(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateSwitch(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateTemperature(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateThermostatFanMode(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateSupportedThermostatFanModes(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateThermostatMode(Device device)
    {
        return null;
    }

    /// <summary>
    /// Unlike most hooks, the base version is not null. It derives a mode list from the device's
    /// setpoint capabilities, so a ThermostatMode device gets SupportedThermostatModes unless an
    /// override returns null.
    /// </summary>
    protected virtual BaseDeviceVariable CreateSupportedThermostatModes(Device device)
    {
        return GetDefaultThermostatModes(device);
    }

    protected virtual RemappedVariable CreateThermostatOperatingState(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateVolume(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateBass(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateTreble(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateSoundMode(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateSupportedSoundModes(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateVolumeDecibel(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateWeather(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateForecast(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateWindowShade(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateScene(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateSupportedScenes(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateSound(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateSoundLevel(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateMediaCommand(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateSupportedMediaCommands(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateInputSource(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateSupportedInputSources(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreatePlaybackRepeatMode(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreatePlaybackShuffle(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreatePlaybackStatus(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreatePlaybackTime(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateTvChannelName(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateTvChannelNumber(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateTvChannelProgramTitle(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateUltravioletIndex(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateTrackAlbum(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateTrackAlbumArtUri(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateTrackArtist(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateTrackSource(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateTrackTitle(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateTrackDuration(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateTrackStation(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateIlluminance(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateSnapshot(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateWind(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateWindDirection(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateWindGust(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateMinimumTemperature(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateMaximumTemperature(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreatePrecipitationLevel(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreatePrecipitationRate(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateThermostatHoldState(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateThermostatHoldEndTime(Device device)
    {
        return null;
    }

    /// <summary>
    /// Serves two capabilities: "ThermostatPreset" adds its result as ThermostatPreset, and
    /// "ThermostatHold" adds it as ThermostatHoldActivity, with a separate call for each.
    /// </summary>
    protected virtual BaseDeviceVariable CreateThermostatHoldActivity(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateSupportedThermostatHoldActivities(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateDishwasherJobState(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateDryerJobState(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateOvenJobState(Device device)
    {
        return null;
    }

    protected virtual RemappedVariable CreateWasherJobState(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateCompletionTime(Device device)
    {
        return null;
    }

    /// <summary>
    /// Returns RemainingTimeVariable rather than the base type, and is called by each of the four
    /// appliance operating-state cases in BuildVariables.
    /// </summary>
    protected virtual RemainingTimeVariable CreateRemainingTime(Device device)
    {
        return null;
    }

    /// <summary>
    /// Shared by the dishwasher, dryer, oven and washer cases, which all add it under the same name
    /// "MachineState"; a device listing two of those capabilities gets that name twice.
    /// </summary>
    protected virtual RemappedVariable CreateMachineState(Device device)
    {
        return null;
    }

    protected virtual BaseDeviceVariable CreateSupportedMachineStates(Device device)
    {
        return null;
    }

    /// <summary>
    /// Source of the "Last" variables. The Add overload with addLastVariable calls it with the
    /// plain attribute name, e.g. "Contact", and a null return, as here, means no Last variable is
    /// added.
    /// </summary>
    protected virtual BaseDeviceVariable CreateNamedAttribute(Device device, string attributeName)
    {
        return null;
    }

    /// <summary>
    /// One of the few hooks with a non-null default, so a "VideoStream" capability yields a Stream
    /// variable set unless an override returns null.
    /// </summary>
    protected virtual BaseDeviceVariable CreateVideoStream(Device device)
    {
        return new LocalVariable() { DefaultValue = "Stream" };
    }

    /// <summary>
    /// Core registration step. A null variable adds nothing. Otherwise it names the variable and
    /// any input variables it exposes, pairs it with a new unit LocalVariable under an
    /// AttributeStateVariable, and appends everything to m_Result.
    /// </summary>
    private void Add(Device device, string attributeName, BaseDeviceVariable variable)
    {
        if (variable != null)
        {
            // Example: device "Kitchen", attribute "Temperature" names the composite
            // "Kitchen.Temperature", the value "Kitchen.Temperature.Value" and the unit
            // "Kitchen.Temperature.Unit".
            string variableName = BuildQualifiedName(device, attributeName);

            var unit = new LocalVariable();
            // The composite is built from the value and unit objects before their names are set
            // below; it holds the objects themselves, so the later renaming affects the same
            // instances.
            var attComplex = new AttributeStateVariable(device, attributeName, variable, unit);

            attComplex.Name = variableName;

            variable.Name = variableName + ".Value";

            unit.Name = variableName + ".Unit";

            // A variable exposing a single input gets "<name>_Input", e.g.
            // "Kitchen.Temperature_Input". The else branch means a variable implementing both
            // interfaces is treated only as IInputVariable.
            if (variable is IInputVariable)
            {
                var inputVariable = variable as IInputVariable;
                
                inputVariable.InputVariable.Name = variableName + "_Input";

                m_Result.Add(inputVariable.InputVariable);
            }
            else if (variable is IInputVariables)
            {
                var inputVariables = variable as IInputVariables;

                // Each input gets its index as a suffix: with two inputs the names are
                // "Kitchen.Level_Input0" and "Kitchen.Level_Input1". An empty array adds no input
                // variables.
                for (int i = 0; i < inputVariables.InputVariables.Length; i++)
                {
                    var inputVariable = inputVariables.InputVariables[i];

                    inputVariable.Name = variableName + "_Input" + i;

                    m_Result.Add(inputVariable);
                }
            }

            // Output order per attribute is inputs first, then value, unit and finally the
            // composite, which references both of the variables before it.
            m_Result.Add(variable);
            m_Result.Add(unit);
            m_Result.Add(attComplex);
        }
    }

    /// <summary>
    /// Adds the attribute through the main Add and then, when addLastVariable is true, a "Last"
    /// companion. The companion is attempted only when the main variable is non-null, so a missing
    /// attribute never gets a Last variable on its own.
    /// </summary>
    private void Add(Device device, string attributeName, BaseDeviceVariable attributeValue, bool addLastVariable)
    {
        if (attributeValue != null)
        {
            Add(device, attributeName, attributeValue);

            if (addLastVariable)
            {
                var lastVariable = CreateNamedAttribute(device, attributeName);

                if (lastVariable != null)
                {
                    // Example: device "FrontDoor" with attribute "Contact" gives
                    // "FrontDoor.LastContact". This variable gets no .Value or .Unit wrapping and
                    // no composite; it is appended as is.
                    string variableName = BuildQualifiedName(device, "Last" + attributeName);

                    lastVariable.Name = variableName;

                    m_Result.Add(lastVariable);
                }
            }
        }
    }

    /// <summary>
    /// Hook called once for each capability with the device id, the capability's index and the
    /// capability count; the base returns the name unchanged.
    /// </summary>
    protected virtual string ResolveAttributeName(string name, int index, int count)
    {
        return name;
    }

    /// <summary>
    /// Produces the complete variable list for one context. For each non-null device it emits
    /// property variables, group members, then capability-driven and attribute-driven variables,
    /// and finally returns a copy of the accumulated list. Not reentrant on one instance, since all
    /// steps share m_Result.
    /// </summary>
    public IEnumerable<BaseDeviceVariable> BuildVariables(ApplicationContext context)
    {
        // Set before any hook runs, so overrides called during this build see the new context.
        CurrentHub = context;

        // A new list per call keeps variables from an earlier build out of this one's output.
        SetResult(new List<BaseDeviceVariable>());

        foreach (var device in context.AecAoNa().Devices)
        {
            // Null entries in the device list are passed over without adding anything.
            if (device == null)
            {
                continue;
            }

            // Runtime class name, so a device object of a subclass reports that subclass's name in
            // its "Type" variable.
            string deviceType = device.GetType().Name;

            // These eight property variables plus the Type variable below are added for every
            // device, scene or not, before any capability variables, e.g. "Kitchen.Capabilities"
            // through "Kitchen.TileTemplate".
            m_Result.Add(new DevicePropertyVariable(BuildQualifiedName(device, "Capabilities"), device, "Capabilities"));
            m_Result.Add(new DevicePropertyVariable(BuildQualifiedName(device, "DetailsTemplate"), device, "DetailsTemplate"));
            m_Result.Add(new DevicePropertyVariable(BuildQualifiedName(device, "DeviceType"), device, "DeviceType"));
            m_Result.Add(new DevicePropertyVariable(BuildQualifiedName(device, "DisplayName"), device, "DisplayName"));
            m_Result.Add(new DevicePropertyVariable(BuildQualifiedName(device, "Icon"), device, "Icon"));
            m_Result.Add(new DevicePropertyVariable(BuildQualifiedName(device, "Id"), device, "Id"));
            m_Result.Add(new DevicePropertyVariable(BuildQualifiedName(device, "Name"), device, "Name"));
            m_Result.Add(new DevicePropertyVariable(BuildQualifiedName(device, "TileTemplate"), device, "TileTemplate"));
            // Unlike the property variables above, this one holds a fixed value: the class name
            // captured at build time.
            m_Result.Add(new LocalVariable(BuildQualifiedName(device, "Type"), deviceType));

            var deviceGroup = device as DeviceGroup;

            if (deviceGroup != null)
            {
                // Groups also get "<name>.Members", whose default array is taken from the group
                // when the build runs.
                m_Result.Add(new LocalVariable() { Name = BuildQualifiedName(device, "Members"), DefaultArray = deviceGroup.GetMembersArray() });
            }

            // Scene devices get only their Scene attribute here; their capability list and
            // attribute list are not read at all.
            if (device is DeviceScene)
            {
                Add(device, "Scene", CreateScene(device));
            }
            else
            {
                // The switch below runs once per capability in array order, so variable order
                // follows capability order. A capability listed twice adds its variables twice
                // under the same names.
                var capabilitiesArray = device.GetCapabilitiesArray();

                for (int i = 0; i < capabilitiesArray.Length; i++)
                {
                    var capability = capabilitiesArray[i];

                    // The capability count passed here is the array length, e.g. index 2 of 5 for
                    // the third capability.
                    ResolveAttributeName(device.Id, i, capabilitiesArray.Length);

                    // Capability strings with no matching case add nothing; matching is exact and
                    // case-sensitive, as with any C# string switch.
                    switch (capability)
                    {
                        case "AccelerationSensor":
                            // The true flag asks for an extra "Last" variable from
                            // CreateNamedAttribute; the sensor-style cases below pass it too,
                            // while the rest use the three-argument Add.
                            Add(device, "Acceleration", CreateAcceleration(device), true);
                            break;
                        case "AirQualitySensor":
                            Add(device, "AirQuality", CreateAirQuality(device));
                            break;
                        case "Alarm":
                            Add(device, "Alarm", CreateAlarm(device));
                            break;
                        case "AudioBass":
                            Add(device, "Bass", CreateBass(device));
                            break;
                        case "AudioMute":
                            Add(device, "Mute", CreateMute(device));
                            break;
                        case "AudioSoundMode":
                            Add(device, "SoundMode", CreateSoundMode(device));
                            // Capabilities that come with a list of allowed values add a second
                            // attribute named Supported<...>; each of the two is skipped on its
                            // own if its hook returns null.
                            Add(device, "SupportedSoundModes", CreateSupportedSoundModes(device));
                            break;
                        case "AudioTreble":
                            Add(device, "Treble", CreateTreble(device));
                            break;
                        case "AudioVolume":
                            Add(device, "Volume", CreateVolume(device));
                            break;
                        case "AudioVolumeDecibel":
                            Add(device, "VolumeDecibel", CreateVolumeDecibel(device));
                            break;
                        case "AudioTrackData":
                            // Names that contain a dot, such as "AudioTrackData.Album", lengthen
                            // the dotted path, giving e.g. "Speaker.AudioTrackData.Album.Value".
                            Add(device, "AudioTrackData.Album", CreateTrackAlbum(device));
                            Add(device, "AudioTrackData.AlbumArtUri", CreateTrackAlbumArtUri(device));
                            Add(device, "AudioTrackData.Artist", CreateTrackArtist(device));
                            Add(device, "AudioTrackData.Duration", CreateTrackDuration(device));
                            Add(device, "AudioTrackData.Source", CreateTrackSource(device));
                            Add(device, "AudioTrackData.Title", CreateTrackTitle(device));
                            Add(device, "AudioTrackData.Station", CreateTrackStation(device));
                            break;
                        case "Battery":
                            Add(device, "Battery", CreateBattery(device));
                            break;
                        case "BinarySensor":
                            Add(device, "Binary", CreateBinary(device), true);
                            break;
                        case "Button":
                            Add(device, "Button", CreateButton(device));
                            break;
                        case "CarbonDioxideMeasurement":
                            Add(device, "CarbonDioxide", CreateCarbonDioxide(device));
                            break;
                        case "CarbonMonoxideDetector":
                            // This name is also used by CarbonMonoxideMeasurement below, unless
                            // the device lists both capabilities: then the level is named
                            // "CarbonMonoxideLevel".
                            Add(device, "CarbonMonoxide", CreateCarbonMonoxideDetection(device), true);
                            break;
                        case "CarbonMonoxideMeasurement":
                            // The lookup scans the whole capability array, so order doesn't
                            // matter: with both capabilities listed in either order the
                            // measurement becomes "Sensor.CarbonMonoxideLevel", and with only the
                            // measurement it is "Sensor.CarbonMonoxide".
                            Add(device, Array.IndexOf(capabilitiesArray, "CarbonMonoxideDetector") >= 0 ? "CarbonMonoxideLevel" : "CarbonMonoxide", CreateCarbonMonoxide(device));
                            break;
                        case "ColorControl":
                            Add(device, "Color", CreateColor(device));
                            break;
                        case "ColorTemperature":
                            Add(device, "ColorTemperature", CreateColorTemperature(device));
                            break;
                        case "Command":
                            Add(device, "Command", CreateCommand(device));
                            break;
                        case "ContactSensor":
                            Add(device, "Contact", CreateContact(device), true);
                            break;
                        case "CurrentMeasurement":
                            Add(device, "Current", CreateCurrent(device));
                            break;
                        case "DoorControl":
                            Add(device, "Door", CreateDoor(device));
                            break;
                        case "EnergyMeter":
                            Add(device, "Energy", CreateEnergy(device));
                            break;
                        case "Events":
                            // Events, MediaPlaybackQueue and MediaBrowser use private builders, so
                            // their variables do not depend on overrides.
                            Add(device, "EventBrowser", Events(device));
                            break;
                        case "FanSpeed":
                            Add(device, "FanSpeed", CreateFanSpeed(device));
                            break;
                        case "GenericSensor":
                            Add(device, "Sensor", CreateSensor(device));
                            break;
                        case "Geolocation":
                            Add(device, "Accuracy", CreateAccuracy(device));
                            Add(device, "AltitudeAccuracy", CreateAltitudeAccuracy(device));
                            Add(device, "LastUpdateTime", CreateLastUpdateTime(device));
                            Add(device, "Latitude", CreateLatitude(device));
                            Add(device, "Longitude", CreateLongitude(device));
                            Add(device, "Speed", CreateSpeed(device));
                            break;
                        case "HomeMode":
                            Add(device, "HomeMode", CreateHomeMode(device));
                            break;
                        case "LocationMode":
                            Add(device, "LocationMode", CreateLocationMode(device));
                            Add(device, "SupportedLocationModes", CreateSupportedLocationModes(device));
                            break;
                        case "IlluminanceMeasurement":
                            Add(device, "Illuminance", CreateIlluminance(device));
                            break;
                        case "ImageSnapshot":
                            Add(device, "Snapshot", CreateSnapshot(device));
                            break;
                        case "Location":
                            Add(device, "Location", CreateLocation(device));
                            break;
                        case "Lock":
                            Add(device, "Lock", CreateLock(device));
                            break;
                        case "MediaControl":
                            Add(device, "MediaCommand", CreateMediaCommand(device));
                            Add(device, "SupportedMediaCommands", CreateSupportedMediaCommands(device));
                            break;
                        case "MediaGroup":
                            Add(device, "GroupCommand", CreateGroupCommand(device));
                            break;
                        case "MediaInputSource":
                            Add(device, "InputSource", CreateInputSource(device));
                            Add(device, "SupportedInputSources", CreateSupportedInputSources(device));
                            break;
                        case "MediaPlayback":
                            Add(device, "PlaybackStatus", CreatePlaybackStatus(device));
                            break;
                        case "MediaPlaybackQueue":
                            Add(device, "PlaybackQueue", MediaPlaybackQueue(device));
                            break;
                        case "MediaPlaybackRepeat":
                            Add(device, "PlaybackRepeatMode", CreatePlaybackRepeatMode(device));
                            break;
                        case "MediaPlaybackShuffle":
                            Add(device, "PlaybackShuffle", CreatePlaybackShuffle(device));
                            break;
                        case "MediaPlaybackTime":
                            Add(device, "PlaybackTime", CreatePlaybackTime(device));
                            break;
                        case "MediaBrowser":
                            // The fixed variable is added first; the internal companion follows
                            // only when its hook supplies one.
                            Add(device, "MediaBrowser", MediaBrowser(device));
                            {
                                var variable = CreateMediaBrowserInternal(device);

                                if (variable != null)
                                {
                                    Add(device, "MediaBrowser_Internal", variable);
                                }
                            }
                            break;
                        case "MotionSensor":
                            Add(device, "Motion", CreateMotion(device), true);
                            break;
                        case "OccupancySensor":
                            Add(device, "Occupancy", CreateOccupancy(device), true);
                            break;
                        case "PowerMeter":
                            Add(device, "Power", CreatePower(device));
                            break;
                        case "PowerSource":
                            Add(device, "PowerSource", CreatePowerSource(device));
                            break;
                        case "PresenceSensor":
                            Add(device, "Presence", CreatePresence(device), true);
                            break;
                        case "PressureMeasurement":
                            Add(device, "Pressure", CreatePressure(device));
                            break;
                        case "RelativeHumidityMeasurement":
                            Add(device, "Humidity", CreateHumidity(device));
                            break;
                        case "RobotCleanerMovement":
                            Add(device, "RobotCleanerMovement", CreateRobotCleanerMovement(device));
                            break;
                        case "RobotCleanerPowerMode":
                            Add(device, "RobotCleanerPowerMode", CreateRobotCleanerPowerMode(device));
                            Add(device, "SupportedRobotCleanerPowerModes", CreateSupportedRobotCleanerPowerModes(device));
                            break;
                        // For devices that are not DeviceScene, a "Scene" capability adds the same
                        // "Scene" name that scene devices get above, plus SupportedScenes.
                        case "Scene":
                            Add(device, "Scene", CreateScene(device));
                            Add(device, "SupportedScenes", CreateSupportedScenes(device));
                            break;
                        case "SecuritySystem":
                            Add(device, "SecuritySystemStatus", CreateSecuritySystemStatus(device));
                            Add(device, "SupportedSecuritySystemStates", CreateSupportedSecuritySystemStates(device));
                            break;
                        case "SignalStrength":
                            // One capability yields two independent attributes, Lqi and Rssi, and
                            // either can be absent if its hook returns null.
                            Add(device, "Lqi", CreateLqi(device));
                            Add(device, "Rssi", CreateRssi(device));
                            break;
                        case "SoundSensor":
                            Add(device, "Sound", CreateSound(device), true);
                            break;
                        case "SoundMeasurement":
                            Add(device, "SoundLevel", CreateSoundLevel(device));
                            break;
                        case "SmokeDetector":
                            Add(device, "Smoke", CreateSmoke(device), true);
                            break;
                        case "Switch":
                            Add(device, "Switch", CreateSwitch(device));
                            break;
                        case "SwitchLevel":
                            Add(device, "Level", CreateLevel(device));
                            break;
                        case "TemperatureAlarm":
                            Add(device, "TemperatureAlarm", CreateTemperatureAlarm(device), true);
                            break;
                        case "TemperatureMeasurement":
                            Add(device, "Temperature", CreateTemperature(device));
                            break;
                        case "ThermostatCoolingSetpoint":
                            Add(device, "CoolingSetpoint", CreateCoolingSetpoint(device));
                            break;
                        case "ThermostatFanMode":
                            Add(device, "ThermostatFanMode", CreateThermostatFanMode(device));
                            Add(device, "SupportedThermostatFanModes", CreateSupportedThermostatFanModes(device));
                            break;
                        case "ThermostatHeatingSetpoint":
                            Add(device, "HeatingSetpoint", CreateHeatingSetpoint(device));
                            break;
                        case "ThermostatMode":
                            Add(device, "ThermostatMode", CreateThermostatMode(device));
                            Add(device, "SupportedThermostatModes", CreateSupportedThermostatModes(device));
                            break;
                        case "ThermostatOperatingState":
                            Add(device, "ThermostatOperatingState", CreateThermostatOperatingState(device));
                            break;
                        case "ThermostatPreset":
                            // The preset case reuses the hold-activity hooks under different
                            // attribute names, so a device with both ThermostatPreset and
                            // ThermostatHold gets the same kind of data under two name pairs.
                            Add(device, "ThermostatPreset", CreateThermostatHoldActivity(device));
                            Add(device, "SupportedThermostatPresets", CreateSupportedThermostatHoldActivities(device));
                            break;
                        case "TvChannel":
                            Add(device, "TvChannel.Name", CreateTvChannelName(device));
                            Add(device, "TvChannel.Number", CreateTvChannelNumber(device));
                            Add(device, "TvChannel.ProgramTitle", CreateTvChannelProgramTitle(device));
                            break;
                        case "UltravioletIndex":
                            Add(device, "UltravioletIndex", CreateUltravioletIndex(device));
                            break;
                        case "Value":
                            Add(device, "Value", CreateValue(device));
                            break;
                        case "Valve":
                            Add(device, "Valve", CreateValve(device));
                            break;
                        case "VideoStream":
                            Add(device, "Stream", CreateVideoStream(device));
                            break;
                        case "VoltageMeasurement":
                            Add(device, "Voltage", CreateVoltage(device));
                            break;
                        case "WaterSensor":
                            Add(device, "Water", CreateWater(device), true);
                            break;
                        case "WeatherCondition":
                            Add(device, "Weather", CreateWeather(device));
                            break;
                        case "WeatherForecast":
                            Add(device, "Forecast", CreateForecast(device));
                            break;
                        case "WindowShade":
                            Add(device, "WindowShade", CreateWindowShade(device));
                            break;
                        case "WindMeasurement":
                            Add(device, "Wind", CreateWind(device));
                            break;
                        case "WindDirectionMeasurement":
                            Add(device, "WindDirection", CreateWindDirection(device));
                            break;
                        case "WindGustMeasurement":
                            Add(device, "WindGust", CreateWindGust(device));
                            break;
                        case "TemperatureRange":
                            Add(device, "MinimumTemperature", CreateMinimumTemperature(device));
                            Add(device, "MaximumTemperature", CreateMaximumTemperature(device));
                            break;
                        case "PrecipitationLevelMeasurement":
                            Add(device, "PrecipitationLevel", CreatePrecipitationLevel(device));
                            break;
                        case "PrecipitationRateMeasurement":
                            Add(device, "PrecipitationRate", CreatePrecipitationRate(device));
                            break;
                        case "ThermostatHold":
                            Add(device, "ThermostatHoldState", CreateThermostatHoldState(device));
                            Add(device, "ThermostatHoldEndTime", CreateThermostatHoldEndTime(device));
                            Add(device, "ThermostatHoldActivity", CreateThermostatHoldActivity(device));
                            Add(device, "SupportedThermostatHoldActivities", CreateSupportedThermostatHoldActivities(device));
                            break;
                        case "DishwasherOperatingState":
                            // The four appliance cases share the MachineState,
                            // SupportedMachineStates, CompletionTime and RemainingTime names and
                            // differ only in their job-state attribute.
                            Add(device, "DishwasherJobState", CreateDishwasherJobState(device));
                            Add(device, "MachineState", CreateMachineState(device));
                            Add(device, "SupportedMachineStates", CreateSupportedMachineStates(device));
                            Add(device, "CompletionTime", CreateCompletionTime(device));
                            Add(device, "RemainingTime", CreateRemainingTime(device));
                            break;
                        case "DryerOperatingState":
                            Add(device, "DryerJobState", CreateDryerJobState(device));
                            Add(device, "MachineState", CreateMachineState(device));
                            Add(device, "SupportedMachineStates", CreateSupportedMachineStates(device));
                            Add(device, "CompletionTime", CreateCompletionTime(device));
                            Add(device, "RemainingTime", CreateRemainingTime(device));
                            break;
                        case "OvenOperatingState":
                            Add(device, "OvenJobState", CreateOvenJobState(device));
                            Add(device, "MachineState", CreateMachineState(device));
                            Add(device, "SupportedMachineStates", CreateSupportedMachineStates(device));
                            Add(device, "CompletionTime", CreateCompletionTime(device));
                            Add(device, "RemainingTime", CreateRemainingTime(device));
                            break;
                        case "WasherOperatingState":
                            Add(device, "WasherJobState", CreateWasherJobState(device));
                            Add(device, "MachineState", CreateMachineState(device));
                            Add(device, "SupportedMachineStates", CreateSupportedMachineStates(device));
                            Add(device, "CompletionTime", CreateCompletionTime(device));
                            Add(device, "RemainingTime", CreateRemainingTime(device));
                            break;
                    }
                }

                // After the capabilities, each attribute name the device lists gets a variable
                // from CreateNamedVariable. These names share the device's namespace with the
                // capability names, so an attribute called "Temperature" would produce a second
                // "Kitchen.Temperature" set; nothing removes duplicates.
                var attributesArray = device.GetAttributesArray();

                foreach (var attribute in attributesArray)
                {
                    Add(device, attribute, CreateNamedVariable(device, device.Id, attribute));
                }
            }
        }

        // The array is a separate snapshot, so clearing the list below does not empty the returned
        // result.
        var result = m_Result.ToArray();

        // Clearing and dropping the list returns m_Result to null, so the Add helpers work only
        // inside the next BuildVariables call.
        m_Result.Clear();
        SetResult(null);

        return result;
    }

    /// <summary>
    /// Default list for SupportedThermostatModes, worked out from device.Capabilities rather than
    /// from the array the switch iterates: both setpoints give Heat, Cool, Auto, Off; heating only
    /// gives Heat, Off; neither gives just Off.
    /// </summary>
    private BaseDeviceVariable GetDefaultThermostatModes(Device device)
    {
        List<string> supportedThermostatModes = new List<string>();
        // When Capabilities is null, the null-conditional call yields null and ?? turns it into
        // false, so such a device counts as having neither setpoint.
        bool heat = device.Capabilities?.Contains("ThermostatHeatingSetpoint") ?? false;
        bool cool = device.Capabilities?.Contains("ThermostatCoolingSetpoint") ?? false;

        if (heat)
        {
            supportedThermostatModes.Add("Heat");
        }

        if (cool)
        {
            supportedThermostatModes.Add("Cool");
        }

        // Auto is offered only when the device has both setpoints, and it always comes after Heat
        // and Cool.
        if (heat && cool)
        {
            supportedThermostatModes.Add("Auto");
        }

        // Off is added in every case, so the list is never empty.
        supportedThermostatModes.Add("Off");

        // The variable is returned unnamed; Add names it "<device>.SupportedThermostatModes.Value"
        // when it registers it.
        return new LocalVariable() { DefaultArray = supportedThermostatModes.ToArray() };
    }
}
