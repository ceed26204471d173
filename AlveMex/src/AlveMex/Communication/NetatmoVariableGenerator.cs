/*
 * Maps each device role to a Netatmo variable that names one attribute of a station or module. A
 * device id of the form "station/module" is split into DeviceID and ModuleID. A bare id is used as
 * ModuleID with DeviceID left null. Attribute names are passed as exact strings and differ in case
 * between roles. The thermostat operating state is the only role wrapped in a remapping, from the
 * boiler's true/false flag. Pressure always reads from the main station rather than the module.
 */
using System;
using System.Linq;
using Device = AlveMex.Data.Device;
using BaseDeviceVariableData = AlveMex.Data.BaseDeviceVariable;
using NetatmoData = AlveMex.Data.NetatmoVariable;
using RemappedVariableData = AlveMex.Data.RemappedVariable;

namespace AlveMex.Communication
{
	class NetatmoVariableGenerator : BaseVariableGenerator
	{
		/// <summary>
		/// Example: "A/B" gives DeviceID "A" and ModuleID "B"; "B" alone gives DeviceID null and
		/// ModuleID "B".
		/// </summary>
		private BaseDeviceVariableData CreateNetatmoVariable(Device device, string attribute)
		{
			string deviceId = null, moduleId = null;
			if (device.Id.Contains("/"))
			{
				ParseDeviceInfo(device.Id, out deviceId, out moduleId, '/');
			}
			else
			{
				moduleId = device.Id;
			}

			return new NetatmoData { DeviceID = deviceId, ModuleID = moduleId, Attribute = attribute };
		}

		protected override BaseDeviceVariableData CreateBatteryVariable(Device device)
		{
			return this.CreateNetatmoVariable(device, "battery_percent");
		}

		protected override RemappedVariableData CreateThermostatOperatingStateVariable(Device device)
		{
			// boiler_status strings "true" and "false" become Heating and Idle.
			var variable = new RemappedVariableData(this.CreateNetatmoVariable(device, "boiler_status"));
			variable.AddMapping("true", "Heating");
			variable.AddMapping("false", "Idle");
			return variable;
		}

		protected override BaseDeviceVariableData CreateHeatingSetpointVariable(Device device)
		{
			return this.CreateNetatmoVariable(device, "setpoint_temp");
		}

		protected override BaseDeviceVariableData CreateTemperatureVariable(Device device)
		{
			// Devices whose capabilities mention ThermostatHeatingSetpoint read lowercase
			// "temperature"; all others read capitalised "Temperature".
			if (device.Capabilities.Contains("ThermostatHeatingSetpoint"))
			{
				return this.CreateNetatmoVariable(device, "temperature");
			}
			else
			{
				return this.CreateNetatmoVariable(device, "Temperature");
			}
		}

		protected override BaseDeviceVariableData CreateHumidityVariable(Device device)
		{
			return this.CreateNetatmoVariable(device, "Humidity");
		}

		protected override BaseDeviceVariableData CreateCarbonDioxideVariable(Device device)
		{
			return this.CreateNetatmoVariable(device, "CO2");
		}

		protected override BaseDeviceVariableData CreatePrecipitationLevelVariable(Device device)
		{
			// sum_rain_24 serves the precipitation level and sum_rain_1 the rate.
			return this.CreateNetatmoVariable(device, "sum_rain_24");
		}

		protected override BaseDeviceVariableData CreatePrecipitationRateVariable(Device device)
		{
			return this.CreateNetatmoVariable(device, "sum_rain_1");
		}

		protected override BaseDeviceVariableData CreateWindVariable(Device device)
		{
			return this.CreateNetatmoVariable(device, "WindStrength");
		}

		protected override BaseDeviceVariableData CreateWindDirectionVariable(Device device)
		{
			return this.CreateNetatmoVariable(device, "WindDirection");
		}

		protected override BaseDeviceVariableData CreateWindGustVariable(Device device)
		{
			return this.CreateNetatmoVariable(device, "GustStrength");
		}

		protected override BaseDeviceVariableData CreatePressureVariable(Device device)
		{
			// Both IDs are set to the part before the slash and the module part is discarded, so
			// "A/B" reads Pressure with DeviceID and ModuleID both "A".
			string mainDeviceId, moduleID;
			ParseDeviceInfo(device.Id, out mainDeviceId, out moduleID, '/');
			return new NetatmoData { DeviceID = mainDeviceId, ModuleID = mainDeviceId, Attribute = "Pressure" };
		}

		protected override BaseDeviceVariableData CreateMinimumTemperatureVariable(Device device)
		{
			return this.CreateNetatmoVariable(device, "min_temp");
		}

		protected override BaseDeviceVariableData CreateMaximumTemperatureVariable(Device device)
		{
			return this.CreateNetatmoVariable(device, "max_temp");
		}

		protected override BaseDeviceVariableData CreateSoundLevelVariable(Device device)
		{
			return this.CreateNetatmoVariable(device, "Noise");
		}

		protected override BaseDeviceVariableData CreateThermostatHoldStateVariable(Device device)
		{
			// The hold state, end time, activity and supported activities roles each read a
			// same-named attribute through the shared helper.
			return this.CreateNetatmoVariable(device, "hold_state");
		}

		protected override BaseDeviceVariableData CreateThermostatHoldEndTimeVariable(Device device)
		{
			return this.CreateNetatmoVariable(device, "hold_end_time");
		}

		protected override BaseDeviceVariableData CreateThermostatHoldActivityVariable(Device device)
		{
			return this.CreateNetatmoVariable(device, "hold_activity");
		}

		protected override BaseDeviceVariableData CreateSupportedThermostatHoldActivitiesVariable(Device device)
		{
			return this.CreateNetatmoVariable(device, "supported_hold_activities");
		}

		protected override BaseDeviceVariableData CreateStreamVariable(Device device)
		{
			return this.CreateNetatmoVariable(device, "VideoStream");
		}
	}
}
