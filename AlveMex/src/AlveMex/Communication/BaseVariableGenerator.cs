/*
 * Builds the flat list of variables that describe the devices in a device source. Generate walks
 * the source's devices and adds fixed property variables for each one. It then maps each listed
 * capability to one or more attribute names and asks a virtual factory method for a value variable
 * per attribute. Most factories return null here, so a derived generator decides which attributes
 * exist by overriding them; a null result adds nothing. AddVariable wraps each non-null value in a
 * value, unit and state set with dotted names. The working list and the stored source are instance
 * state that Generate sets at the start of each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AlveMex.Data;
using CapabilityStrings = AlveMex.Data.Capability;

namespace AlveMex.Communication
{
	/// <summary>
	/// Abstract base: Generate holds the mapping from capability to attribute, and a derived class
	/// supplies the variables by overriding the factories. It declares no abstract members, so a
	/// derived class compiles even if it overrides none and then gets only the few non-null
	/// defaults.
	/// </summary>
	abstract class BaseVariableGenerator
	{
		/// <summary>
		/// Unit label for Fahrenheit, consistent with UseCelsius being false; derived generators
		/// can use it when filling unit variables.
		/// </summary>
		protected const string TemperatureUnits = "F";

		/// <summary>
		/// Holds the source passed to the most recent Generate call. It is assigned before any
		/// factory method runs, so overrides can read device data from it during generation, and it
		/// stays set after Generate returns.
		/// </summary>
		protected BaseDeviceSource _source;

		/// <summary>
		/// Read-only and fixed at false, with no setter or backing field, so nothing in this class
		/// switches generation to Celsius.
		/// </summary>
		protected bool UseCelsius => false; /* false => use Fahrenheit */
		/// <summary>
		/// Working list for one Generate call: created at its start, filled by Generate and
		/// AddVariable, then cleared and set to null before returning. AddVariable needs it to be
		/// non-null, so AddVariable works only while Generate is running.
		/// </summary>
		List<AlveMex.Data.BaseDeviceVariable> Variables { get; set; }

		/// <summary>
		/// Returns 0 when the text is null, empty or not a valid int, because int.TryParse writes 0
		/// to its out value on failure. For example, "42" gives 42, while "4.2" and "abc" both give
		/// 0, so callers cannot tell a parsed zero from a failure.
		/// </summary>
		protected int ConvertToInt(string value)
		{
			int.TryParse(value, out int result);
			return result;
		}

		/// <summary>
		/// Joins the device name and the attribute with a dot; device "Porch" and attribute
		/// "Motion" give "Porch.Motion". Every generated name in this class starts from this, and a
		/// null attribute concatenates as empty text.
		/// </summary>
		protected string CreateVariableName(Device device, string attribute)
		{
			return device.Name + "." + attribute;
		}

		/// <summary>
		/// Forwards to the ParseDeviceInfo extension on string with the same arguments, using ':'
		/// as the separator unless another is given.
		/// </summary>
		protected void ParseDeviceInfo(string input, out string part1, out string part2, char separator = ':')
		{
			input.ParseDeviceInfo(out part1, out part2, separator);
		}

		/// <summary>
		/// Called once for each entry in the device's custom attribute list, after all capabilities
		/// have been processed. It receives device.Id directly, not the value from GetDeviceId, and
		/// returning null skips that attribute.
		/// </summary>
		protected virtual AlveMex.Data.BaseDeviceVariable CreateCustomAttributeVariable(Device device, string deviceId, string attribute) => null;
		/// <summary>
		/// Unless noted, factories here return null by default, and a null result makes AddVariable
		/// add nothing. A capability therefore yields variables only through factories that a
		/// derived class overrides.
		/// </summary>
		protected virtual AlveMex.Data.BaseDeviceVariable CreateLqiVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateRssiVariable(Device device) => null;

		/// <summary>
		/// Factories typed RemappedVariable are still passed to AddVariable as BaseDeviceVariable;
		/// the narrower return type only limits what an override may return.
		/// </summary>
		protected virtual AlveMex.Data.RemappedVariable CreateAccelerationVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateAirQualityVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateAlarmVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateHomeModeVariable(Device device) => null;

		protected virtual AlveMex.Data.BaseDeviceVariable CreateAccuracyVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateAltitudeAccuracyVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateLastUpdateTimeVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateLatitudeVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateLongitudeVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSpeedVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateValueVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSensorVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateLocationVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateLocationModeVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSupportedLocationModesVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateSecuritySystemStatusVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateRobotCleanerMovementVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateRobotCleanerPowerModeVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSupportedRobotCleanerPowerModesVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSupportedSecuritySystemStatesVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateBatteryVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateBinaryVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateTemperatureAlarmVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateOccupancyVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateButtonVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateCarbonDioxideVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateCarbonMonoxideVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateCarbonMonoxideLevelVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateColorVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateColorTemperatureVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateContactVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateCurrentVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateCommandVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateGroupCommandVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateValveVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreatePresenceVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateWaterVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateCoolingSetpointVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateDoorVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateEnergyVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateFanSpeedVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateVoltageVariable(Device device) => null;

		/// <summary>
		/// Not virtual: whenever a device lists the event browser capability, an EventBrowser
		/// variable with this default value is added, whatever the derived class does.
		/// </summary>
		AlveMex.Data.LocalVariable CreateEventsVariable(Device device) => new AlveMex.Data.LocalVariable { DefaultValue = "EventBrowser" };
		/// <summary>
		/// Not virtual, so every device listing the media browser capability gets this variable.
		/// </summary>
		AlveMex.Data.LocalVariable CreateSourcesVariable(Device device) => new AlveMex.Data.LocalVariable { DefaultValue = "MediaBrowser" };
		/// <summary>
		/// Optional companion to the media browser variable; Generate adds its result under
		/// MediaBrowser_Internal only when it is not null.
		/// </summary>
		protected virtual AlveMex.Data.BaseDeviceVariable CreateExtraMediaBrowserVariable(Device device) => null;
		/// <summary>
		/// Not virtual, so the PlaybackQueue attribute is always added for a device with the
		/// playback queue capability.
		/// </summary>
		AlveMex.Data.LocalVariable CreatePlaybackQueueVariable(Device device) => new AlveMex.Data.LocalVariable { DefaultValue = "PlaybackQueue" };

		protected virtual AlveMex.Data.BaseDeviceVariable CreatePowerVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreatePowerSourceVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateSmokeVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateHeatingSetpointVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateHumidityVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateLevelVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateLockVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateMotionVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateMuteVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreatePressureVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateSwitchVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateTemperatureVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateThermostatFanModeVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatFanModesVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateThermostatModeVariable(Device device) => null;
		/// <summary>
		/// Has a non-null default, unlike its neighbours: unless this is overridden, the mode list
		/// is derived from the device's setpoint capabilities by
		/// BuildDefaultSupportedThermostatModesVariable.
		/// </summary>
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatModesVariable(Device device) => BuildDefaultSupportedThermostatModesVariable(device);
		protected virtual AlveMex.Data.RemappedVariable CreateThermostatOperatingStateVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateVolumeVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateBassVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateTrebleVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSoundModeVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSupportedSoundModesVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateVolumeDecibelVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateWeatherVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateForecastVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateWindowShadeVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSceneVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSupportedScenesVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateSoundVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSoundLevelVariable(Device device) => null;

		protected virtual AlveMex.Data.BaseDeviceVariable CreateMediaCommandVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSupportedMediaCommandsVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateInputSourceVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSupportedInputSourcesVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreatePlaybackRepeatModeVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreatePlaybackShuffleVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreatePlaybackStatusVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreatePlaybackTimeVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateTvChannelNameVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateTvChannelNumberVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateTvChannelProgramTitleVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateUltravioletIndexVariable(Device device) => null;

		protected virtual AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataAlbumArtUriVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataArtistVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataSourceVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataTitleVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataDurationVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateAudioTrackDataStationVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateIlluminanceVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSnapshotVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateWindVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateWindDirectionVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateWindGustVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateMinimumTemperatureVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateMaximumTemperatureVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreatePrecipitationLevelVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreatePrecipitationRateVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateThermostatHoldStateVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateThermostatHoldEndTimeVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateThermostatHoldActivityVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSupportedThermostatHoldActivitiesVariable(Device device) => null;

		protected virtual AlveMex.Data.RemappedVariable CreateDishwasherJobStateVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateDryerJobStateVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateOvenJobStateVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateWasherJobStateVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateCompletionTimeVariable(Device device) => null;
		/// <summary>
		/// Returns the more specific RemainingTimeVariable type, but Generate adds the result like
		/// any other value variable.
		/// </summary>
		protected virtual AlveMex.Data.RemainingTimeVariable CreateRemainingTimeVariable(Device device) => null;
		protected virtual AlveMex.Data.RemappedVariable CreateMachineStateVariable(Device device) => null;
		protected virtual AlveMex.Data.BaseDeviceVariable CreateSupportedMachineStatesVariable(Device device) => null;

		/// <summary>
		/// Called only for capabilities whose AddVariable call passes true, and only after the
		/// value variable has been added. A non-null result is named with "Last" in front of the
		/// attribute.
		/// </summary>
		protected virtual AlveMex.Data.BaseDeviceVariable CreateLastChangedVariable(Device device, string attribute) => null;

		/// <summary>
		/// Virtual, unlike the other local-variable factories, so a derived class can replace the
		/// Stream variable or suppress it by returning null.
		/// </summary>
		protected virtual AlveMex.Data.BaseDeviceVariable CreateStreamVariable(Device device) => new AlveMex.Data.LocalVariable { DefaultValue = "Stream" };

		/// <summary>
		/// Adds the variables for one attribute in a fixed order: any input variables, then the
		/// value, the unit, and the state variable built from the device, the attribute name, the
		/// value and the unit. With device "Porch" and attribute "Motion", the names are
		/// "Porch.Motion.Value", "Porch.Motion.Unit" and "Porch.Motion". Names are not checked
		/// against earlier entries, so two capabilities that map to the same attribute append two
		/// sets with equal names.
		/// </summary>
		void AddVariable(Device device, string attribute, AlveMex.Data.BaseDeviceVariable valueVariable)
		{
			// A null value variable means the factory declined the attribute, and nothing is
			// added, not even a unit or state variable.
			if (valueVariable != null)
			{
				string variableName = CreateVariableName(device, attribute);

				// The unit variable is created with no settings here; only its name is set below.
				var unitVariable = new AlveMex.Data.LocalVariable();
				var stateVariable = new AlveMex.Data.AttributeStateVariable(device, attribute, valueVariable, unitVariable)
				{
					Name = variableName
				};

				valueVariable.Name = variableName + ".Value";
				unitVariable.Name = variableName + ".Unit";

				// A value variable with a single input variable gets it named with an "_Input"
				// suffix, for example "Porch.Level_Input". The check is exclusive, so a type
				// implementing both interfaces takes only this branch.
				if(valueVariable is IInputVariable)
				{
					var inputVariable = valueVariable as IInputVariable;
					inputVariable.InputVariable.Name = variableName + "_Input";
					// The input variable is appended before its value variable and gets no unit or
					// state variable of its own.
					Variables.Add(inputVariable.InputVariable);
				}
				else if(valueVariable is IInputVariables)
				{
					var inputVariables = valueVariable as IInputVariables;
					// Multiple inputs are numbered from zero by position: three inputs on
					// "Porch.Color" become "Porch.Color_Input0", "Porch.Color_Input1" and
					// "Porch.Color_Input2". An empty array adds none.
					for (int i = 0; i < inputVariables.InputVariables.Length; i++)
					{
						var var = inputVariables.InputVariables[i];
						var.Name = variableName + "_Input" + i.ToString();
						Variables.Add(var);
					}
				}

				// Because input variables were appended first, they come before their value
				// variable in the returned sequence.
				Variables.Add(valueVariable);
				Variables.Add(unitVariable);
				Variables.Add(stateVariable);
			}
		}

		/// <summary>
		/// Does the same as the three-argument overload, plus an optional last-changed variable.
		/// Generate passes true only for sensor and detector cases such as acceleration, motion,
		/// contact, water and smoke.
		/// </summary>
		void AddVariable(Device device, string attribute, AlveMex.Data.BaseDeviceVariable valueVariable, bool generateLastChangedVariable)
		{
			// Checked here as well, so a declined attribute never gets a last-changed variable
			// either.
			if (valueVariable != null)
			{
				// The value, unit and state set is added before the last-changed variable, so it
				// comes first in the result.
				AddVariable(device, attribute, valueVariable);

				if (generateLastChangedVariable)
				{
					var lastChangedVariable = CreateLastChangedVariable(device, attribute);

					if (lastChangedVariable != null)
					{
						// The prefix goes on the attribute, not on the full name: device "Porch"
						// and attribute "Motion" give "Porch.LastMotion". This variable is added
						// as a single entry, with no unit or state variable.
						string lastChangedVariableName = CreateVariableName(device, "Last" + attribute);
						lastChangedVariable.Name = lastChangedVariableName;
						Variables.Add(lastChangedVariable);
					}
				}
			}
		}

		/// <summary>
		/// Called once for each capability with that capability's position and the total count. The
		/// default returns the device id unchanged for every index, and a derived class can
		/// override it to give capabilities separate ids.
		/// </summary>
		protected virtual string GetDeviceId(string id, int capabilityIndex, int capabilityCount)
		{
			return id;
		}

		/// <summary>
		/// Each call rebuilds the whole list from source.Data.Devices and returns a new array; only
		/// _source is kept after the call. Devices are processed in their stored order, and each
		/// device's variables are contiguous in the result. Calls on one instance must not overlap,
		/// because they share the working list and _source.
		/// </summary>
		public IEnumerable<AlveMex.Data.BaseDeviceVariable> Generate(BaseDeviceSource source)
		{
			// Stored before any factory method is called, so overrides can reach the source while
			// they build variables.
			_source = source;

			Variables = new List<AlveMex.Data.BaseDeviceVariable>();

			// A source with no devices yields an empty array.
			foreach (var device in source.Data.Devices)
			{
				// This is the runtime class name, not a device property; it becomes the fixed
				// value of the "Type" variable below.
				string deviceType = device.GetType().Name;

				// Eight property variables are added for every device, including groups and
				// scenes, each naming the Device property it reads; they come before any
				// capability variables.
				Variables.Add(new AlveMex.Data.DevicePropertyVariable(CreateVariableName(device, "Capabilities"), device, "Capabilities"));
				Variables.Add(new AlveMex.Data.DevicePropertyVariable(CreateVariableName(device, "DetailsTemplate"), device, "DetailsTemplate"));
				Variables.Add(new AlveMex.Data.DevicePropertyVariable(CreateVariableName(device, "DeviceType"), device, "DeviceType"));
				Variables.Add(new AlveMex.Data.DevicePropertyVariable(CreateVariableName(device, "DisplayName"), device, "DisplayName"));
				Variables.Add(new AlveMex.Data.DevicePropertyVariable(CreateVariableName(device, "Icon"), device, "Icon"));
				Variables.Add(new AlveMex.Data.DevicePropertyVariable(CreateVariableName(device, "Id"), device, "Id"));
				Variables.Add(new AlveMex.Data.DevicePropertyVariable(CreateVariableName(device, "Name"), device, "Name"));
				Variables.Add(new AlveMex.Data.DevicePropertyVariable(CreateVariableName(device, "TileTemplate"), device, "TileTemplate"));
				// Unlike the property variables, this is a local variable fixed at generation
				// time; a device object of class DeviceGroup yields the value "DeviceGroup".
				Variables.Add(new AlveMex.Data.LocalVariable(CreateVariableName(device, "Type"), deviceType));

				// Groups also get a Members variable, whose default array is taken from
				// GetMembersArray when this runs; it has no value, unit or state variable.
				if (device is DeviceGroup)
				{
					var deviceGroup = device as DeviceGroup;

					Variables.Add(new AlveMex.Data.LocalVariable
					{
						Name = CreateVariableName(device, "Members"),
						DefaultArray = deviceGroup.GetMembersArray()
					});
				}

				// Scenes get only a Scene attribute, and their capability list and custom
				// attributes are never read. A group that is not a scene goes on to the capability
				// loop after its Members variable.
				if (device is DeviceScene)
				{
					AddVariable(device, "Scene", CreateSceneVariable(device));
				}
				else
				{
					// Generate device attribute variables.
					string[] capabilitiesArray = device.GetCapabilitiesArray();
					// Runs one pass per listed capability, in list order. A capability string that
					// matches no case adds nothing, and a capability listed twice is processed
					// twice.
					for (int capabilityIndex = 0; capabilityIndex < capabilitiesArray.Length; ++capabilityIndex)
					{
						string capability = capabilitiesArray[capabilityIndex];
						// Worked out for each capability through the virtual GetDeviceId; with the
						// default, it equals device.Id.
						string deviceId = GetDeviceId(device.Id, capabilityIndex, capabilitiesArray.Length /* capabilityCount */);
						switch (capability)
						{
							case CapabilityStrings.AccelerationSensor:
								// Passing true also requests a last-changed variable, named
								// "<Device>.LastAcceleration" when CreateLastChangedVariable
								// returns one.
								AddVariable(device, "Acceleration", CreateAccelerationVariable(device), true);
								break;

							case CapabilityStrings.AirQualitySensor:
								AddVariable(device, "AirQuality", CreateAirQualityVariable(device));
								break;

							case CapabilityStrings.Alarm:
								AddVariable(device, "Alarm", CreateAlarmVariable(device));
								break;

							case CapabilityStrings.AudioBass:
								AddVariable(device, "Bass", CreateBassVariable(device));
								break;

							case CapabilityStrings.AudioMute:
								AddVariable(device, "Mute", CreateMuteVariable(device));
								break;

							case CapabilityStrings.AudioSoundMode:
								AddVariable(device, "SoundMode", CreateSoundModeVariable(device));
								// The current-value attribute and the supported-values attribute
								// are added as two separate entries, and either can be null
								// without affecting the other.
								AddVariable(device, "SupportedSoundModes", CreateSupportedSoundModesVariable(device));
								break;

							case CapabilityStrings.AudioTreble:
								AddVariable(device, "Treble", CreateTrebleVariable(device));
								break;

							case CapabilityStrings.AudioVolume:
								AddVariable(device, "Volume", CreateVolumeVariable(device));
								break;

							case CapabilityStrings.AudioVolumeDecibel:
								AddVariable(device, "VolumeDecibel", CreateVolumeDecibelVariable(device));
								break;

							case CapabilityStrings.AudioTrackData:
								// The capability constant itself prefixes these attribute names,
								// so each name is the device name, the constant and the field
								// joined by dots; for example, the album value ends in
								// ".Album.Value".
								AddVariable(device, CapabilityStrings.AudioTrackData + ".Album", CreateAudioTrackDataAlbumVariable(device));
								AddVariable(device, CapabilityStrings.AudioTrackData + ".AlbumArtUri", CreateAudioTrackDataAlbumArtUriVariable(device));
								AddVariable(device, CapabilityStrings.AudioTrackData + ".Artist", CreateAudioTrackDataArtistVariable(device));
								AddVariable(device, CapabilityStrings.AudioTrackData + ".Duration", CreateAudioTrackDataDurationVariable(device));
								AddVariable(device, CapabilityStrings.AudioTrackData + ".Source", CreateAudioTrackDataSourceVariable(device));
								AddVariable(device, CapabilityStrings.AudioTrackData + ".Title", CreateAudioTrackDataTitleVariable(device));
								AddVariable(device, CapabilityStrings.AudioTrackData + ".Station", CreateAudioTrackDataStationVariable(device));
								break;

							case CapabilityStrings.Battery:
								AddVariable(device, "Battery", CreateBatteryVariable(device));
								break;

							case CapabilityStrings.BinarySensor:
								AddVariable(device, "Binary", CreateBinaryVariable(device), true);
								break;

							case CapabilityStrings.Button:
								AddVariable(device, "Button", CreateButtonVariable(device));
								break;

							case CapabilityStrings.CarbonDioxideMeasurement:
								AddVariable(device, "CarbonDioxide", CreateCarbonDioxideVariable(device));
								break;

							case CapabilityStrings.CarbonMonoxideDetector:
								AddVariable(device, "CarbonMonoxide", CreateCarbonMonoxideVariable(device), true);
								break;

							// Uses the same attribute name as the detector case above, unless the
							// device also lists the detector capability, in which case the level
							// is named "<Device>.CarbonMonoxideLevel".
							case CapabilityStrings.CarbonMonoxideMeasurement:
								AddVariable(device, capabilitiesArray.Contains(CapabilityStrings.CarbonMonoxideDetector) ? "CarbonMonoxideLevel" : "CarbonMonoxide", CreateCarbonMonoxideLevelVariable(device));
								break;

							case CapabilityStrings.ColorControl:
								AddVariable(device, "Color", CreateColorVariable(device));
								break;

							case CapabilityStrings.ColorTemperature:
								AddVariable(device, "ColorTemperature", CreateColorTemperatureVariable(device));
								break;

							case CapabilityStrings.Command:
								AddVariable(device, "Command", CreateCommandVariable(device));
								break;

							case CapabilityStrings.ContactSensor:
								AddVariable(device, "Contact", CreateContactVariable(device), true);
								break;

							case CapabilityStrings.CurrentMeasurement:
								AddVariable(device, "Current", CreateCurrentVariable(device));
								break;

							case CapabilityStrings.DoorControl:
								AddVariable(device, "Door", CreateDoorVariable(device));
								break;

							case CapabilityStrings.EnergyMeter:
								AddVariable(device, "Energy", CreateEnergyVariable(device));
								break;

							case CapabilityStrings.EventBrowser:
								// Uses the non-virtual local factory, so this attribute is always
								// added for a device that lists the capability.
								AddVariable(device, "EventBrowser", CreateEventsVariable(device));
								break;

							case CapabilityStrings.FanSpeed:
								AddVariable(device, "FanSpeed", CreateFanSpeedVariable(device));
								break;

							case CapabilityStrings.GenericSensor:
								AddVariable(device, "Sensor", CreateSensorVariable(device));
								break;

							case CapabilityStrings.Geolocation:
								// Geolocation expands into six attributes, each from its own
								// factory, so a derived class can supply any subset of them.
								AddVariable(device, "Accuracy", CreateAccuracyVariable(device));
								AddVariable(device, "AltitudeAccuracy", CreateAltitudeAccuracyVariable(device));
								AddVariable(device, "LastUpdateTime", CreateLastUpdateTimeVariable(device));
								AddVariable(device, "Latitude", CreateLatitudeVariable(device));
								AddVariable(device, "Longitude", CreateLongitudeVariable(device));
								AddVariable(device, "Speed", CreateSpeedVariable(device));
								break;

							case CapabilityStrings.HomeMode:
								AddVariable(device, "HomeMode", CreateHomeModeVariable(device));
								break;

							case CapabilityStrings.LocationMode:
								AddVariable(device, "LocationMode", CreateLocationModeVariable(device));
								AddVariable(device, "SupportedLocationModes", CreateSupportedLocationModesVariable(device));
								break;

							case CapabilityStrings.IlluminanceMeasurement:
								AddVariable(device, "Illuminance", CreateIlluminanceVariable(device));
								break;

							case CapabilityStrings.ImageSnapshot:
								AddVariable(device, "Snapshot", CreateSnapshotVariable(device));
								break;

							case CapabilityStrings.Location:
								AddVariable(device, "Location", CreateLocationVariable(device));
								break;

							case CapabilityStrings.Lock:
								AddVariable(device, "Lock", CreateLockVariable(device));
								break;

							case CapabilityStrings.MediaControl:
								AddVariable(device, "MediaCommand", CreateMediaCommandVariable(device));
								AddVariable(device, "SupportedMediaCommands", CreateSupportedMediaCommandsVariable(device));
								break;

							case CapabilityStrings.MediaGroup:
								AddVariable(device, "GroupCommand", CreateGroupCommandVariable(device));
								break;

							case CapabilityStrings.MediaInputSource:
								AddVariable(device, "InputSource", CreateInputSourceVariable(device));
								AddVariable(device, "SupportedInputSources", CreateSupportedInputSourcesVariable(device));
								break;

							case CapabilityStrings.MediaPlayback:
								AddVariable(device, "PlaybackStatus", CreatePlaybackStatusVariable(device));
								break;

							case CapabilityStrings.MediaPlaybackQueue:
								AddVariable(device, "PlaybackQueue", CreatePlaybackQueueVariable(device));
								break;

							case CapabilityStrings.MediaPlaybackRepeat:
								AddVariable(device, "PlaybackRepeatMode", CreatePlaybackRepeatModeVariable(device));
								break;

							case CapabilityStrings.MediaPlaybackShuffle:
								AddVariable(device, "PlaybackShuffle", CreatePlaybackShuffleVariable(device));
								break;

							case CapabilityStrings.MediaPlaybackTime:
								AddVariable(device, "PlaybackTime", CreatePlaybackTimeVariable(device));
								break;

							case CapabilityStrings.MediaBrowser:
								// The MediaBrowser attribute always exists for this capability;
								// the optional extra one is added next, under
								// MediaBrowser_Internal.
								AddVariable(device, "MediaBrowser", CreateSourcesVariable(device));

								var extraMediaBrowserVariable = CreateExtraMediaBrowserVariable(device);
								if (extraMediaBrowserVariable != null)
								{
									AddVariable(device, "MediaBrowser_Internal", extraMediaBrowserVariable);
								}
								break;

							case CapabilityStrings.MotionSensor:
								AddVariable(device, "Motion", CreateMotionVariable(device), true);
								break;

							case CapabilityStrings.OccupancySensor:
								AddVariable(device, "Occupancy", CreateOccupancyVariable(device), true);
								break;

							case CapabilityStrings.PowerMeter:
								AddVariable(device, "Power", CreatePowerVariable(device));
								break;

							case CapabilityStrings.PowerSource:
								AddVariable(device, "PowerSource", CreatePowerSourceVariable(device));
								break;

							case CapabilityStrings.PresenceSensor:
								AddVariable(device, "Presence", CreatePresenceVariable(device), true);
								break;

							case CapabilityStrings.PressureMeasurement:
								AddVariable(device, "Pressure", CreatePressureVariable(device));
								break;

							case CapabilityStrings.RelativeHumidityMeasurement:
								AddVariable(device, "Humidity", CreateHumidityVariable(device));
								break;

							case CapabilityStrings.RobotCleanerMovement:
								AddVariable(device, "RobotCleanerMovement", CreateRobotCleanerMovementVariable(device));
								break;

							case CapabilityStrings.RobotCleanerPowerMode:
								AddVariable(device, "RobotCleanerPowerMode", CreateRobotCleanerPowerModeVariable(device));
								AddVariable(device, "SupportedRobotCleanerPowerModes", CreateSupportedRobotCleanerPowerModesVariable(device));
								break;

							case CapabilityStrings.Scene:
								AddVariable(device, "Scene", CreateSceneVariable(device));
								AddVariable(device, "SupportedScenes", CreateSupportedScenesVariable(device));
								break;

							case CapabilityStrings.SecuritySystem:
								AddVariable(device, "SecuritySystemStatus", CreateSecuritySystemStatusVariable(device));
								AddVariable(device, "SupportedSecuritySystemStates", CreateSupportedSecuritySystemStatesVariable(device));
								break;

							case CapabilityStrings.SignalStrength:
								// Signal strength yields two attributes from separate factories,
								// and either one may be missing.
								AddVariable(device, "Lqi", CreateLqiVariable(device));
								AddVariable(device, "Rssi", CreateRssiVariable(device));
								break;

							case CapabilityStrings.SoundSensor:
								AddVariable(device, "Sound", CreateSoundVariable(device), true);
								break;

							case CapabilityStrings.SoundMeasurement:
								AddVariable(device, "SoundLevel", CreateSoundLevelVariable(device));
								break;

							case CapabilityStrings.SmokeDetector:
								AddVariable(device, "Smoke", CreateSmokeVariable(device), true);
								break;

							case CapabilityStrings.Switch:
								AddVariable(device, "Switch", CreateSwitchVariable(device));
								break;

							case CapabilityStrings.SwitchLevel:
								AddVariable(device, "Level", CreateLevelVariable(device));
								break;

							case CapabilityStrings.TemperatureAlarm:
								AddVariable(device, "TemperatureAlarm", CreateTemperatureAlarmVariable(device), true);
								break;

							case CapabilityStrings.TemperatureMeasurement:
								AddVariable(device, "Temperature", CreateTemperatureVariable(device));
								break;

							case CapabilityStrings.ThermostatCoolingSetpoint:
								AddVariable(device, "CoolingSetpoint", CreateCoolingSetpointVariable(device));
								break;

							case CapabilityStrings.ThermostatFanMode:
								AddVariable(device, "ThermostatFanMode", CreateThermostatFanModeVariable(device));
								AddVariable(device, "SupportedThermostatFanModes", CreateSupportedThermostatFanModesVariable(device));
								break;

							case CapabilityStrings.ThermostatHeatingSetpoint:
								AddVariable(device, "HeatingSetpoint", CreateHeatingSetpointVariable(device));
								break;

							case CapabilityStrings.ThermostatMode:
								AddVariable(device, "ThermostatMode", CreateThermostatModeVariable(device));
								AddVariable(device, "SupportedThermostatModes", CreateSupportedThermostatModesVariable(device));
								break;

							case CapabilityStrings.ThermostatOperatingState:
								AddVariable(device, "ThermostatOperatingState", CreateThermostatOperatingStateVariable(device));
								break;

							case CapabilityStrings.ThermostatPreset:
								// The preset capability reuses the hold-activity factories but
								// stores their results under ThermostatPreset and
								// SupportedThermostatPresets. A device with both this capability
								// and the hold capability therefore gets variables from the same
								// factories under two sets of names.
								AddVariable(device, "ThermostatPreset", CreateThermostatHoldActivityVariable(device));
								AddVariable(device, "SupportedThermostatPresets", CreateSupportedThermostatHoldActivitiesVariable(device));
								break;

							case CapabilityStrings.TvChannel:
								AddVariable(device, "TvChannel.Name", CreateTvChannelNameVariable(device));
								AddVariable(device, "TvChannel.Number", CreateTvChannelNumberVariable(device));
								AddVariable(device, "TvChannel.ProgramTitle", CreateTvChannelProgramTitleVariable(device));
								break;

							case CapabilityStrings.UltravioletIndex:
								AddVariable(device, "UltravioletIndex", CreateUltravioletIndexVariable(device));
								break;

							// Matched against a literal rather than a Capability constant, so a
							// capability string equal to "Value" maps to the Value attribute.
							case "Value":
								AddVariable(device, "Value", CreateValueVariable(device));
								break;

							case CapabilityStrings.Valve:
								AddVariable(device, "Valve", CreateValveVariable(device));
								break;

							case CapabilityStrings.VideoStream:
								// Goes through the virtual stream factory, whose default returns a
								// local variable, so the Stream attribute exists unless an
								// override returns null.
								AddVariable(device, "Stream", CreateStreamVariable(device));
								break;

							case CapabilityStrings.VoltageMeasurement:
								AddVariable(device, "Voltage", CreateVoltageVariable(device));
								break;

							case CapabilityStrings.WaterSensor:
								AddVariable(device, "Water", CreateWaterVariable(device), true);
								break;

							case CapabilityStrings.WeatherCondition:
								AddVariable(device, "Weather", CreateWeatherVariable(device));
								break;

							case CapabilityStrings.WeatherForecast:
								AddVariable(device, "Forecast", CreateForecastVariable(device));
								break;

							case CapabilityStrings.WindowShade:
								AddVariable(device, "WindowShade", CreateWindowShadeVariable(device));
								break;

							case CapabilityStrings.WindMeasurement:
								AddVariable(device, "Wind", CreateWindVariable(device));
								break;

							case CapabilityStrings.WindDirectionMeasurement:
								AddVariable(device, "WindDirection", CreateWindDirectionVariable(device));
								break;

							case CapabilityStrings.WindGustMeasurement:
								AddVariable(device, "WindGust", CreateWindGustVariable(device));
								break;

							case CapabilityStrings.TemperatureRange:
								AddVariable(device, "MinimumTemperature", CreateMinimumTemperatureVariable(device));
								AddVariable(device, "MaximumTemperature", CreateMaximumTemperatureVariable(device));
								break;

							case CapabilityStrings.PrecipitationLevelMeasurement:
								AddVariable(device, "PrecipitationLevel", CreatePrecipitationLevelVariable(device));
								break;

							case CapabilityStrings.PrecipitationRateMeasurement:
								AddVariable(device, "PrecipitationRate", CreatePrecipitationRateVariable(device));
								break;

							case CapabilityStrings.ThermostatHold:
								AddVariable(device, "ThermostatHoldState", CreateThermostatHoldStateVariable(device));
								AddVariable(device, "ThermostatHoldEndTime", CreateThermostatHoldEndTimeVariable(device));
								AddVariable(device, "ThermostatHoldActivity", CreateThermostatHoldActivityVariable(device));
								AddVariable(device, "SupportedThermostatHoldActivities", CreateSupportedThermostatHoldActivitiesVariable(device));
								break;
							
							case CapabilityStrings.DishwasherOperatingState:
								AddVariable(device, "DishwasherJobState", CreateDishwasherJobStateVariable(device));
								// The four operating-state capabilities share the MachineState,
								// SupportedMachineStates, CompletionTime and RemainingTime
								// attribute names; only the job-state attribute differs. A device
								// listing two of them appends those shared names twice.
								AddVariable(device, "MachineState", CreateMachineStateVariable(device));
								AddVariable(device, "SupportedMachineStates", CreateSupportedMachineStatesVariable(device));
								AddVariable(device, "CompletionTime", CreateCompletionTimeVariable(device));
								AddVariable(device, "RemainingTime", CreateRemainingTimeVariable(device));
								break;

							case CapabilityStrings.DryerOperatingState:
								AddVariable(device, "DryerJobState", CreateDryerJobStateVariable(device));
								AddVariable(device, "MachineState", CreateMachineStateVariable(device));
								AddVariable(device, "SupportedMachineStates", CreateSupportedMachineStatesVariable(device));
								AddVariable(device, "CompletionTime", CreateCompletionTimeVariable(device));
								AddVariable(device, "RemainingTime", CreateRemainingTimeVariable(device));
								break;

							case CapabilityStrings.OvenOperatingState:
								AddVariable(device, "OvenJobState", CreateOvenJobStateVariable(device));
								AddVariable(device, "MachineState", CreateMachineStateVariable(device));
								AddVariable(device, "SupportedMachineStates", CreateSupportedMachineStatesVariable(device));
								AddVariable(device, "CompletionTime", CreateCompletionTimeVariable(device));
								AddVariable(device, "RemainingTime", CreateRemainingTimeVariable(device));
								break;

							case CapabilityStrings.WasherOperatingState:
								AddVariable(device, "WasherJobState", CreateWasherJobStateVariable(device));
								AddVariable(device, "MachineState", CreateMachineStateVariable(device));
								AddVariable(device, "SupportedMachineStates", CreateSupportedMachineStatesVariable(device));
								AddVariable(device, "CompletionTime", CreateCompletionTimeVariable(device));
								AddVariable(device, "RemainingTime", CreateRemainingTimeVariable(device));
								break;
						}
					}

					// Custom device attributes.
					string[] attributesArray = device.GetAttributesArray();
					// Runs after all capabilities, so a device's custom attribute variables follow
					// its capability variables. A custom attribute with the same name as a
					// capability attribute appends a second set with equal names.
					foreach (var attribute in attributesArray)
					{
						AddVariable(device, attribute, CreateCustomAttributeVariable(device, device.Id, attribute));
					}
				}
			}

			// The result is copied into an array before the list is reset, so the returned
			// sequence is not affected by the clearing below.
			var variablesArray = Variables.ToArray();

			// Clearing and nulling the list leaves no working state between calls, and the next
			// Generate creates a new list.
			Variables.Clear();
			Variables = null;

			return variablesArray;
		}

		/// <summary>
		/// Builds the supported mode list from the device's own setpoint capabilities. Heating and
		/// cooling setpoints give "Heat", "Cool", "Auto", "Off"; heating only gives "Heat", "Off";
		/// cooling only gives "Cool", "Off"; neither, or null Capabilities, gives just "Off".
		/// </summary>
		AlveMex.Data.BaseDeviceVariable BuildDefaultSupportedThermostatModesVariable(Device device)
		{
			var modes = new List<string>();

			// The null-conditional operator makes a device with null Capabilities count as having
			// neither setpoint.
			bool thermostatHeatingSetpoint = device.Capabilities?.Contains(CapabilityStrings.ThermostatHeatingSetpoint) ?? false;
			bool thermostatCoolingSetpoint = device.Capabilities?.Contains(CapabilityStrings.ThermostatCoolingSetpoint) ?? false;

			if (thermostatHeatingSetpoint) modes.Add("Heat");
			if (thermostatCoolingSetpoint) modes.Add("Cool");

			// Auto is offered only when both setpoints exist, and it always comes after Heat and
			// Cool.
			if (thermostatHeatingSetpoint && thermostatCoolingSetpoint) modes.Add("Auto");

			// Off is always present and always last, so the array is never empty.
			modes.Add("Off");

			// Only DefaultArray is set here; the name is assigned later by AddVariable.
			return new AlveMex.Data.LocalVariable { DefaultArray = modes.ToArray() };
		}
	}
}
