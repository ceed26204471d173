/*
 * Builds the device variables for Wink-controlled devices by overriding the DeviceVariableBuilder
 * factory methods. Most overrides wrap a WinkVariable for a single attribute in a RemappedVariable
 * that turns raw values such as "true"/"false" or "0"/"1" into named states. Others return the raw
 * WinkVariable, wrap it in a ScaledVariable, or return a LocalVariable with fixed values.
 * GetVariable builds every WinkVariable, splitting the device Id and choosing group, scene or
 * single-device control from the Device's runtime type.
 */
using AlveMex.Data;
using System;
using System.Linq;

internal sealed class WinkVariableFactory : DeviceVariableBuilder
{
	protected override RemappedVariable CreateAcceleration(Device device)
	{
		var variable = new RemappedVariable(GetVariable(device, device.Id, "vibration"));
		variable.AddMapping("false", "Inactive");
		variable.AddMapping("true", "Active");
		return variable;
	}

	protected override RemappedVariable CreateValue(Device device)
	{
		// Reads "co_detected" and uses the same Clear/Detected names as the "smoke_detected"
		// variable.
		var variable = new RemappedVariable(GetVariable(device, device.Id, "co_detected"));
		variable.AddMapping("false", "Clear");
		variable.AddMapping("true", "Detected");
		return variable;
	}

	protected override RemappedVariable CreateSensor(Device device)
	{
		// CreateLocation reads the same "opened" attribute with the same Closed/Open mapping.
		var variable = new RemappedVariable(GetVariable(device, device.Id, "opened"));
		variable.AddMapping("false", "Closed");
		variable.AddMapping("true", "Open");
		return variable;
	}

	protected override RemappedVariable CreateMotion(Device device)
	{
		var variable = new RemappedVariable(GetVariable(device, device.Id, "motion"));
		variable.AddMapping("false", "Inactive");
		variable.AddMapping("true", "Active");
		return variable;
	}

	protected override RemappedVariable CreateLocationMode(Device device)
	{
		var variable = new RemappedVariable(GetVariable(device, device.Id, "occupied"));
		variable.AddMapping("false", "NotPresent");
		variable.AddMapping("true", "Present");
		return variable;
	}

	protected override RemappedVariable CreateSupportedLocationModes(Device device)
	{
		var variable = new RemappedVariable(GetVariable(device, device.Id, "liquid_detected"));
		variable.AddMapping("false", "Dry");
		variable.AddMapping("true", "Wet");
		return variable;
	}

	protected override RemappedVariable CreateSound(Device device)
	{
		var variable = new RemappedVariable(GetVariable(device, device.Id, "loudness"));
		variable.AddMapping("false", "NotDetected");
		variable.AddMapping("true", "Detected");
		return variable;
	}

	protected override RemappedVariable CreateSmokeDetector(Device device)
	{
		var variable = new RemappedVariable(GetVariable(device, device.Id, "smoke_detected"));
		variable.AddMapping("false", "Clear");
		variable.AddMapping("true", "Detected");
		return variable;
	}

	protected override BaseDeviceVariable CreateMachineState(Device device)
	{
		// A device listing the WindowShade capability is read through "position" instead of
		// "brightness", so both kinds share this scaled variable.
		var attribute = device.Capabilities.Contains("WindowShade") ? "position" : "brightness";
		// Input is declared on 0 to 1 at two decimal places and output on 0 to 100 as whole
		// numbers, pairing for example 0.25 with 25.
		return new ScaledVariable(GetVariable(device, device.Id, attribute))
		{
			InputLow = 0,
			InputHigh = 1,
			InputDecimalPlaces = 2,
			OutputLow = 0,
			OutputHigh = 100,
			OutputDecimalPlaces = 0
		};
	}

	protected override BaseDeviceVariable CreateColorTemperature(Device device)
	{
		return GetVariable(device, device.Id, "color_temperature");
	}

	protected override BaseDeviceVariable CreateColor(Device device)
	{
		return GetVariable(device, device.Id, "color_hsb");
	}

	protected override RemappedVariable CreateThermostatMode(Device device)
	{
		// Passing true sets UseDesiredStateAsStatus; fan_mode, max_set_point and min_set_point do
		// the same, while the other attributes pass false by default.
		var variable = new RemappedVariable(GetVariable(device, device.Id, "mode", true));
		variable.AddMapping("auto", "Auto");
		variable.AddMapping("cool_only", "Cool");
		variable.AddMapping("heat_only", "Heat");
		variable.AddMapping("off", "Off");
		return variable;
	}

	protected override RemappedVariable CreateCurrent(Device device)
	{
		var variable = new RemappedVariable(GetVariable(device, device.Id, "fan_mode", true));
		variable.AddMapping("auto", "Auto");
		variable.AddMapping("on", "On");
		return variable;
	}

	protected override BaseDeviceVariable CreateSupportedThermostatFanModes(Device device)
	{
		// The fan mode list is not read from the device: it is a fixed local array holding the
		// same two names that CreateCurrent maps to.
		var variable = new LocalVariable();
		variable.DefaultArray = new[] { "Auto", "On" };
		return variable;
	}

	protected override BaseDeviceVariable CreateTemperature(Device device)
	{
		return GetVariable(device, device.Id, "temperature");
	}

	protected override BaseDeviceVariable CreateWeather(Device device)
	{
		return GetVariable(device, device.Id, "max_set_point", true);
	}

	protected override BaseDeviceVariable CreateOvenJobState(Device device)
	{
		return GetVariable(device, device.Id, "min_set_point", true);
	}

	protected override BaseDeviceVariable CreateWasherJobState(Device device)
	{
		return GetVariable(device, device.Id, "humidity");
	}

	protected override BaseDeviceVariable CreateBattery(Device device)
	{
		return GetVariable(device, device.Id, "battery");
	}

	protected override RemappedVariable CreateLock(Device device)
	{
		var variable = new RemappedVariable(GetVariable(device, device.Id, "locked"));
		variable.AddMapping("true", "Locked");
		variable.AddMapping("false", "Unlocked");
		return variable;
	}

	protected override RemappedVariable CreateWindowShade(Device device)
	{
		// Only "0" and "1" get mappings here; DefaultValue "PartiallyOpen" is set alongside them,
		// whereas CreateRobotCleanerPowerMode reads the same attribute without a default.
		var variable = new RemappedVariable(GetVariable(device, device.Id, "position"))
		{
			DefaultValue = "PartiallyOpen"
		};

		variable.AddMapping("0", "Closed");
		variable.AddMapping("1", "Open");
		return variable;
	}

	protected override BaseDeviceVariable CreateScene(Device device)
	{
		// No attribute is passed, so a non-group, non-scene device would get a null Attribute.
		return GetVariable(device, device.Id);
	}

	protected override RemappedVariable CreateSwitch(Device device)
	{
		var variable = new RemappedVariable(GetVariable(device, device.Id, "powered"));
		variable.AddMapping("false", "Off");
		variable.AddMapping("true", "On");
		return variable;
	}

	protected override RemappedVariable CreateLocation(Device device)
	{
		var variable = new RemappedVariable(GetVariable(device, device.Id, "opened"));
		variable.AddMapping("false", "Closed");
		variable.AddMapping("true", "Open");
		return variable;
	}

	protected override RemappedVariable CreateRobotCleanerPowerMode(Device device)
	{
		var variable = new RemappedVariable(GetVariable(device, device.Id, "position"));
		variable.AddMapping("0", "Closed");
		variable.AddMapping("1", "Open");
		return variable;
	}

	private WinkVariable GetVariable(Device device, string id, string attribute = null, bool useDesiredStateAsStatus = false)
	{
		string deviceId, deviceType;
		// Splits device.Id at ':' into deviceType and deviceId; only the single-device case below
		// keeps deviceType.
		SplitName(device.Id, out deviceType, out deviceId, ':');

		// DeviceGroup is tested before DeviceScene, so the group branch wins for any device
		// matching both.
		if (device is DeviceGroup)
		{
			return new WinkVariable()
			{
				ControlType = WinkControlType.Group,
				GroupID = deviceId,
				Attribute = attribute,
				UseDesiredStateAsStatus = useDesiredStateAsStatus,
			};
		}
		else if (device is DeviceScene)
		{
			// Scene variables carry only the scene id; attribute and useDesiredStateAsStatus are
			// not passed on.
			return new WinkVariable()
			{
				ControlType = WinkControlType.Scene,
				SceneID = deviceId,
			};
		}
		else
		{
			// Every other Device becomes a single-device control keyed by both its parsed type and
			// id.
			return new WinkVariable()
			{
				ControlType = WinkControlType.Device,
				DeviceID = deviceId,
				DeviceType = deviceType,
          Attribute = attribute,
				UseDesiredStateAsStatus = useDesiredStateAsStatus,
			};
		}
	}
}
