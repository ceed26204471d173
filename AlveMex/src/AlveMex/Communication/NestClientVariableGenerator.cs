/*
 * Maps each device role to a Nest client variable keyed by the device id and a single attribute.
 * The operating state, mode and switch roles wrap the raw value in a remapped variable that
 * translates Nest strings into display values. The remaining roles pass the attribute value
 * through unchanged. NestThermostat fills the thermostat attributes, and its SetAttribute accepts
 * writes to hvac_mode and both setpoints.
 */
using System;
using Device = AlveMex.Data.Device;
using BaseDeviceVariableData = AlveMex.Data.BaseDeviceVariable;
using NetatmoData = AlveMex.Data.NetatmoVariable;
using NestClientData = AlveMex.Data.NestClientVariable;
using NestClientAttributeData = AlveMex.Data.NestClientAttribute;
using RemappedVariableData = AlveMex.Data.RemappedVariable;

namespace AlveMex.Communication
{
	class NestClientVariableGenerator : BaseVariableGenerator
	{
		NestClient Source => _source as NestClient;

		protected override RemappedVariableData CreateThermostatOperatingStateVariable(Device device)
		{
			// The raw strings match those NestThermostat.LoadObjectData sets in HvacState; "off"
			// is shown as Idle rather than Off.
			var variable = new RemappedVariableData(new NestClientData { Id = device.Id, Attribute = NestClientAttributeData.hvac_state });
			variable.AddMapping("cooling", "Cooling");
			variable.AddMapping("heating", "Heating");
			variable.AddMapping("off", "Idle");
			return variable;
		}

		protected override RemappedVariableData CreateThermostatModeVariable(Device device)
		{
			// "range" is the mode in which NestThermostat reads and writes separate low and high
			// setpoints; it is shown as Auto.
			var variable = new RemappedVariableData(new NestClientData { Id = device.Id, Attribute = NestClientAttributeData.hvac_mode });
			variable.AddMapping("range", "Auto");
			variable.AddMapping("cool", "Cool");
			variable.AddMapping("heat", "Heat");
			variable.AddMapping("off", "Off");
			return variable;
		}

		protected override BaseDeviceVariableData CreateHumidityVariable(Device device)
		{
			return new NestClientData { Id = device.Id, Attribute = NestClientAttributeData.humidity };
		}

		protected override BaseDeviceVariableData CreateCoolingSetpointVariable(Device device)
		{
			return new NestClientData { Id = device.Id, Attribute = NestClientAttributeData.cooling_setpoint };
		}

		protected override BaseDeviceVariableData CreateHeatingSetpointVariable(Device device)
		{
			return new NestClientData { Id = device.Id, Attribute = NestClientAttributeData.heating_setpoint };
		}

		protected override BaseDeviceVariableData CreateTemperatureVariable(Device device)
		{
			return new NestClientData { Id = device.Id, Attribute = NestClientAttributeData.temperature };
		}

		protected override BaseDeviceVariableData CreateBatteryVariable(Device device)
		{
			return new NestClientData { Id = device.Id, Attribute = NestClientAttributeData.battery_level };
		}

		protected override RemappedVariableData CreateSwitchVariable(Device device)
		{
			// The switch role is bound to a camera's is_streaming flag, whose "true"/"false"
			// strings map to On/Off.
			var variable = new RemappedVariableData(new NestClientData { Id = device.Id, Attribute = NestClientAttributeData.is_streaming });
			variable.AddMapping("false", "Off");
			variable.AddMapping("true", "On");
			return variable;
		}

		protected override BaseDeviceVariableData CreateStreamVariable(Device device)
		{
			// The stream attribute is passed through with no remapping.
			return new NestClientData { Id = device.Id, Attribute = NestClientAttributeData.stream };
		}
	}
}
