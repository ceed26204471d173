/*
 * Keeps a thermostat's state, taken from two Nest objects. An object whose key starts with
 * "device." supplies the temperature scale and humidity. Every other object is treated as the
 * shared object and supplies mode, current temperature, setpoints and heating or cooling state.
 * SetAttribute writes a mode or setpoint to the shared object through the client. It then caches
 * the value and calls UpdateVariables, which pushes the cached values into each attached variable.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using NestClientAttribute = AlveMex.Data.NestClientAttribute;

namespace AlveMex.Communication
{
	class NestThermostat : NestDevice
	{
		public double? CoolingSetpoint { get; set; }
		public double? HeatingSetpoint { get; set; }
		public double? Humidity { get; set; }
		public string HvacMode { get; set; }
		public string HvacState { get; set; }
		/// <summary>
		/// Built by dropping the first 7 characters of deviceId, the length of "device.", so
		/// "device.X" becomes "shared.X".
		/// </summary>
		public string SharedObjectKey { get; }
		public double Temperature { get; set; }
		/// <summary>
		/// Fahrenheit until a device object has been loaded.
		/// </summary>
		public string TemperatureScale { get; set; } = "F";

		public NestThermostat(NestClient client, string deviceId) : base(client, deviceId)
		{
			this.SharedObjectKey = "shared." + deviceId.Substring(7);
		}

		public override void LoadObjectData(string objectKey, JObject objectData)
		{
			if (objectKey.StartsWith("device."))
			{
				this.TemperatureScale = (string)objectData["temperature_scale"];
				this.Humidity = (double?)objectData["current_humidity"];
			}
			else
			{
				this.HvacMode = (string)objectData["target_temperature_type"];
				this.Temperature = (double)objectData["current_temperature"];
				// In heat mode the single target_temperature is the heating setpoint; in any other
				// mode, including range, the low bound is used.
				if (this.HvacMode == "heat")
				{
					this.HeatingSetpoint = (double?)objectData["target_temperature"];
				}
				else
				{
					this.HeatingSetpoint = (double?)objectData["target_temperature_low"];
				}

				if (this.HvacMode == "cool")
				{
					this.CoolingSetpoint = (double?)objectData["target_temperature"];
				}
				else
				{
					this.CoolingSetpoint = (double?)objectData["target_temperature_high"];
				}

				// The heater flag is checked first, so if both heater and AC flags are true the
				// state is "heating".
				var hvacHeaterState = (bool)objectData["hvac_heater_state"];
				if (hvacHeaterState)
				{
					this.HvacState = "heating";
				}
				else
				{
					var hvacAcState = (bool)objectData["hvac_ac_state"];
					if (hvacAcState)
					{
						this.HvacState = "cooling";
					}
					else
					{
						this.HvacState = "off";
					}
				}
			}
		}

		/// <summary>
		/// Turns a user-entered value in the current scale into Celsius rounded to 3 places; with
		/// scale "C", "21.23456" becomes 21.235. Any scale other than F or C throws.
		/// </summary>
		private double ConvertScaledTemperatureToCelsius(string value)
		{
			switch (this.TemperatureScale)
			{
				case "F":
					return RoundTo3DecimalPlaces(TemperatureConverter.ToCelsius(double.Parse(value)));
				case "C":
					return RoundTo3DecimalPlaces(double.Parse(value));
				default:
					throw new NotSupportedException();
			}
		}

		private double RoundTo3DecimalPlaces(double value)
		{
			return Math.Round(value, 3);
		}

		public override async Task SetAttribute(NestClientAttribute attribute, string value, System.Threading.CancellationToken cancellationToken)
		{
			switch (attribute)
			{
				case NestClientAttribute.hvac_mode:
					{
						var data = new JObject();
						data.Add("target_change_pending", true);
						data.Add("target_temperature_type", value);
						// The mode is cached only after PutData completes; if it throws, the cache
						// and variables stay as they were.
						await this.Client.PutData(this.SharedObjectKey, data, cancellationToken);
						this.HvacMode = value;
					}
					break;
				case NestClientAttribute.cooling_setpoint:
					{
						double coolingSetpoint = ConvertScaledTemperatureToCelsius(value);
						var data = new JObject();
						data.Add("target_change_pending", true);
						// Mirrors LoadObjectData: range mode writes the high bound, any other mode
						// writes the single target.
						data.Add(this.HvacMode == "range" ? "target_temperature_high" : "target_temperature", coolingSetpoint);
						await this.Client.PutData(this.SharedObjectKey, data, cancellationToken);
						// The cached setpoint is kept in Celsius, the value that was sent.
						this.CoolingSetpoint = coolingSetpoint;
					}
					break;
				case NestClientAttribute.heating_setpoint:
					{
						double heatingSetpoint = ConvertScaledTemperatureToCelsius(value);
						var data = new JObject();
						data.Add("target_change_pending", true);
						data.Add(this.HvacMode == "range" ? "target_temperature_low" : "target_temperature", heatingSetpoint);
						await this.Client.PutData(this.SharedObjectKey, data, cancellationToken);
						this.HeatingSetpoint = heatingSetpoint;
					}
					break;
				default:
					throw new NotSupportedException();
			}

			// Runs only after a successful write, so variables reflect the new cached value.
			this.UpdateVariables();
		}

		public override void UpdateVariables()
		{
			// Attributes not listed below, such as battery or stream, are left untouched.
			foreach (NestClientVariable variable in this.Variables)
			{
				switch (variable.Attribute)
				{
					case NestClientAttribute.temperature:
						variable.SetVariable(this.Client.ScaleTemperature(this.Temperature, this.TemperatureScale), this.TemperatureScale);
						break;
					case NestClientAttribute.cooling_setpoint:
						variable.SetVariable(this.Client.ScaleTemperature(this.CoolingSetpoint, this.TemperatureScale), this.TemperatureScale);
						break;
					case NestClientAttribute.heating_setpoint:
						variable.SetVariable(this.Client.ScaleTemperature(this.HeatingSetpoint, this.TemperatureScale), this.TemperatureScale);
						break;
					case NestClientAttribute.hvac_mode:
						variable.SetVariable(this.HvacMode);
						break;
					case NestClientAttribute.humidity:
						// A missing humidity reading passes null.
						variable.SetVariable(this.Humidity?.ToString());
						break;
					case NestClientAttribute.hvac_state:
						variable.SetVariable(this.HvacState);
						break;
				}
			}
		}
	}
}
