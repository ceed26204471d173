/*
 * Builds per-device variables for a Nest-backed hub by overriding the creation hooks of
 * DeviceVariableBuilder. Each override returns a NestClientVariable bound to the device's Id and
 * one NestClientAttribute. Some wrap that variable in a RemappedVariable, which translates raw
 * attribute strings into display labels.
 */
using System;

using AlveMex.Data;

using Xamarin.Forms;

internal sealed class NestVariableFactory : DeviceVariableBuilder
{
	public NestVariableFactory()
	{

	}

	/// <summary>
	/// Because of the as cast, this returns null rather than throwing when CurrentHub is absent or
	/// is not a NexusSession.
	/// </summary>
	private NexusSession GetSession()
	{
		return CurrentHub as NexusSession;
	}

	#region Overrides

	/// <summary>
	/// Wraps the HvacFanState attribute so that the raw strings "false" and "true" read as "Off"
	/// and "On".
	/// </summary>
	protected override RemappedVariable CreateColorTemperature(Device device)
	{
		RemappedVariable r = new RemappedVariable(new NestClientVariable { Id = device.Id, Attribute = NestClientAttribute.HvacFanState });

		r.AddMapping("false", "Off");
		r.AddMapping("true", "On");

		return r;
	}

	protected override BaseDeviceVariable CreateBattery(Device device)
	{
		return new NestClientVariable { Id = device.Id, Attribute = NestClientAttribute.Temperature };
	}

	protected override BaseDeviceVariable CreateWasherJobState(Device device)
	{
		return new NestClientVariable { Id = device.Id, Attribute = NestClientAttribute.MaximumTemperature };
	}

	protected override BaseDeviceVariable CreateOvenJobState(Device device)
	{
		return new NestClientVariable { Id = device.Id, Attribute = NestClientAttribute.MinimumTemperature };
	}

	protected override BaseDeviceVariable CreateWeather(Device device)
	{
		return new NestClientVariable { Id = device.Id, Attribute = NestClientAttribute.TargetTemperature };
	}

	/// <summary>
	/// Maps raw mode strings to labels; for example, a device reporting "range" is shown as "Auto".
	/// </summary>
	protected override RemappedVariable CreateThermostatMode(Device device)
	{
		RemappedVariable r = new RemappedVariable(new NestClientVariable { Id = device.Id, Attribute = NestClientAttribute.HvacMode });

		r.AddMapping("range", "Auto");
		r.AddMapping("cool", "Cool");
		r.AddMapping("heat", "Heat");
		r.AddMapping("off", "Off");

		return r;
	}

	/// <summary>
	/// Here "off" becomes "Idle" rather than "Off", so this variable and the mode variable label
	/// the same raw string differently.
	/// </summary>
	protected override RemappedVariable CreateThermostatOperatingState(Device device)
	{
		RemappedVariable r = new RemappedVariable(new NestClientVariable { Id = device.Id, Attribute = NestClientAttribute.HvacActiveMode });

		r.AddMapping("cooling", "Cooling");
		r.AddMapping("heating", "Heating");
		r.AddMapping("off", "Idle");

		return r;
	}

	protected override BaseDeviceVariable CreateTemperature(Device device)
	{
		return new NestClientVariable { Id = device.Id, Attribute = NestClientAttribute.TemperatureScale };
	}

	protected override BaseDeviceVariable CreateVideoStream(Device device)
	{
		return new NestClientVariable { Id = device.Id, Attribute = NestClientAttribute.Humidity };
	}

	#endregion
}
