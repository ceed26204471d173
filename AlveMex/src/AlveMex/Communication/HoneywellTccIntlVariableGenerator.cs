/*
 * Builds the stored variable record for each device feature. Each record is keyed by the device id
 * and an attribute string that the device classes switch on in UpdateVariables. Mode, hold state
 * and hot-water switch records are wrapped to remap values, and the supported modes come from a
 * fixed local list.
 */
using AlveMex.Data;

namespace AlveMex.Communication {
	internal class HoneywellTccIntlVariableGenerator : BaseVariableGenerator {
		protected override Data.BaseDeviceVariable CreateCoolingSetpointVariable(Data.Device device) {
			return new Data.HoneywellTccIntlVariable {
				DeviceId = device.Id,
				Attribute = "coolingSetpoint"
			};
		}

		protected override Data.BaseDeviceVariable CreateHeatingSetpointVariable(Data.Device device) {
			return new Data.HoneywellTccIntlVariable {
				DeviceId = device.Id,
				Attribute = "heatingSetpoint"
			};
		}

		/// <summary>
		/// Reads the dhwState attribute that HoneywellTccIntlDhw publishes; both values map to
		/// themselves.
		/// </summary>
		protected override Data.RemappedVariable CreateSwitchVariable(Data.Device device) {
			var result = new Data.RemappedVariable(new Data.HoneywellTccIntlVariable() {
				DeviceId = device.Id,
				Attribute = "dhwState"
			});
			result.AddMapping("Off", "Off");
			result.AddMapping("On", "On");
			return result;
		}

		protected override Data.BaseDeviceVariable CreateTemperatureVariable(Data.Device device) {
			return new Data.HoneywellTccIntlVariable {
				DeviceId = device.Id,
				Attribute = "temperature"
			};
		}

		protected override Data.BaseDeviceVariable CreateThermostatHoldActivityVariable(Data.Device device) {
			return new Data.HoneywellTccIntlVariable {
				DeviceId = device.Id,
				Attribute = "holdActivity"
			};
		}

		protected override Data.BaseDeviceVariable CreateThermostatHoldEndTimeVariable(Data.Device device) {
			return new Data.HoneywellTccIntlVariable {
				DeviceId = device.Id,
				Attribute = "holdEndTime"
			};
		}

		protected override Data.BaseDeviceVariable CreateThermostatHoldStateVariable(Data.Device device) {
			var result = new Data.RemappedVariable(new Data.HoneywellTccIntlVariable() {
				DeviceId = device.Id,
				Attribute = "holdState"
			});
			// The first names are exactly the modes that GetHoldRequestParams accepts.
			// UpdateVariables never publishes NextActivity; it reports such a hold as
			// TemporaryOverride.
			result.AddMapping("FollowSchedule", "NoHold");
			result.AddMapping("PermanentOverride", "PermanentHold");
			result.AddMapping("TemporaryOverride", "HoldUntil");
			result.AddMapping("NextActivity", "TemporaryHold");
			return result;
		}

		protected override Data.RemappedVariable CreateThermostatModeVariable(Data.Device device) {
			var result = new Data.RemappedVariable(new Data.HoneywellTccIntlVariable() {
				DeviceId = device.Id,
				Attribute = "systemMode"
			});
			// The second names here are exactly the entries of the supported-modes list below, so
			// the two must be changed together.
			result.AddMapping("Auto", "Auto");
			result.AddMapping("AutoWithEco", "Eco");
			result.AddMapping("Away", "Away");
			result.AddMapping("DayOff", "DayOff");
			result.AddMapping("Custom", "Custom");
			result.AddMapping("HeatingOff", "Off");
			return result;
		}

		protected override Data.BaseDeviceVariable CreateSupportedThermostatModesVariable(Data.Device device) {
			var result = new Data.LocalVariable();
			// This variable is tied to no device attribute; it only holds a fixed default array.
			result.DefaultArray = new string[] { "Auto", "Eco", "Away", "DayOff", "Custom", "Off" };
			return result;
		}
	}
}
