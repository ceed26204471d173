/*
 * Adapts a Home Assistant climate entity to AlveMex's variables. Writes are routed by attribute to
 * the matching climate service, and the two setpoint variables are resolved against the current
 * hvac mode held in State. Reads reshape hvac and fan mode lists for display, with "heat_cool"
 * shown as "Auto". Setpoints are read back through the same State-based mapping used for writes,
 * so reads and writes stay in step.
 */
namespace AlveMex.Communication
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using Newtonsoft.Json.Linq;

	internal class HAClimateEntity : HAEntity
	{
		public HAClimateEntity(String entityId) : base(entityId) { }

		// Capitalize the first letter of a Home Assistant value, e.g. heat to Heat.
		String ConvertToHRAttribute(String input)
		{
			if (String.IsNullOrEmpty(input))
			{
				return null;
			}

			// First() is safe here because the check above already returned for null or empty
			// input.
			var firstLetter = Char.ToUpper(input.First());
			return $"{firstLetter}{input.Substring(1)}";
		}

		public override async Task SetVariableFromView(HomeAssistantVariable variable, String value, CancellationToken cancellationToken)
		{
			switch (variable.Attribute)
			{
				case "preset_mode":
				{
					await CallService("set_preset_mode", new Dictionary<String, JToken> { { "preset_mode", value } }, cancellationToken);
					break;
				}
				case "state":
				{
					// If auto is requested but Home Assistant doesn't support it, set hvac_mode: heat_cool.
					var hvacModes = Attributes?["hvac_modes"] as JArray;
					// A value other than "auto" passes through unchanged. "auto" is kept only when
					// hvac_modes lists it; otherwise it becomes "heat_cool", which mirrors how
					// hvac_modes are displayed as "Auto".
					var homeAssistantHvacMode = value != "auto" || hvacModes.Any(x => (String)x == "auto") ? value : "heat_cool";
					await CallService("set_hvac_mode", new Dictionary<String, JToken> { { "hvac_mode", homeAssistantHvacMode } }, cancellationToken);
					break;
				}
				case "target_temp_cooling":
				{
					// In the dual-setpoint modes (auto, heat_cool) the cooling setpoint is
					// target_temp_high. In cool mode it is the single "temperature". Any other
					// mode has no cooling setpoint and throws.
					switch (State)
					{
						case "auto":
						case "heat_cool":
						{
							// Double.Parse uses the current culture and throws FormatException if
							// the view sends text that is not a number.
							await CallService("set_temperature", new Dictionary<String, JToken> { { "target_temp_high", Double.Parse(value) } }, cancellationToken);
							break;
						}
						case "cool":
						{
							await CallService("set_temperature", new Dictionary<String, JToken> { { "temperature", Double.Parse(value) } }, cancellationToken);
							break;
						}
						default:
						{
							throw new NotSupportedException($"Not valid when hvac_mode is '{State}'");
						}
					}
					break;
				}
				case "target_temp_heating":
				{
					// Mirrors the cooling case: target_temp_low in the dual modes, "temperature"
					// in heat mode, and an exception otherwise.
					switch (State)
					{
						case "auto":
						case "heat_cool":
						{
							await CallService("set_temperature", new Dictionary<String, JToken> { { "target_temp_low", Double.Parse(value) } }, cancellationToken);
							break;
						}
						case "heat":
						{
							await CallService("set_temperature", new Dictionary<String, JToken> { { "temperature", Double.Parse(value) } }, cancellationToken);
							break;
						}
						default:
						{
							throw new NotSupportedException($"Not valid when hvac_mode is '{State}'");
						}
					}
					break;
				}
				case "fan_mode":
				{
					await CallService("set_fan_mode", new Dictionary<String, JToken> { { "fan_mode", value } }, cancellationToken);
					break;
				}
				default:
				{
					throw new NotSupportedException();
				}
			}
		}

		/// <summary>
		/// Returns false only for the two setpoints, because their meaning depends on State. Every
		/// other attribute returns true.
		/// </summary>
		protected override Boolean ShouldUpdateVariableDuringSet(String attribute)
		{
			if (attribute == "target_temp_cooling" || attribute == "target_temp_heating")
			{
				return false;
			}
			return true;
		}

		protected override Boolean TryGetCustomAttribute(String attribute, out Object value)
		{
			switch (attribute)
			{
				case "hvac_modes":
				{
					// Missing or non-array hvac_modes yields null, but the method still returns
					// true, so the attribute counts as handled. For example,
					// ["off","heat_cool","cool"] becomes ["Off","Auto","Cool"].
					value = (Attributes?["hvac_modes"] as JArray)?.Select(x => (String)x == "heat_cool" ? "Auto" : ConvertToHRAttribute((String)x)).ToArray();
					return true;
				}
				case "fan_modes":
				{
					value = (Attributes?["fan_modes"] as JArray)?.Select(x => ConvertToHRAttribute((String)x)).ToArray();
					return true;
				}
				case "target_temp_cooling":
				{
					// Uses the same mode-to-attribute mapping as the write path. Modes without a
					// cooling setpoint give null rather than failing.
					value = State switch
					{
						"auto" => (Double?)Attributes?["target_temp_high"],
						"heat_cool" => (Double?)Attributes?["target_temp_high"],
						"cool" => (Double?)Attributes?["temperature"],
						_ => null,
					};
					return true;
				}
				case "target_temp_heating":
				{
					value = State switch
					{
						"auto" => (Double?)Attributes?["target_temp_low"],
						"heat_cool" => (Double?)Attributes?["target_temp_low"],
						"heat" => (Double?)Attributes?["temperature"],
						_ => null,
					};
					return true;
				}
				default:
				{
					value = null;
					return false;
				}
			}
		}

		/// <summary>
		/// All three temperature-valued attributes take the unit from the unit system's
		/// Temperature, not from the entity's own attributes.
		/// </summary>
		protected override Boolean TryGetUnit(String attribute, out String unit)
		{
			if (attribute == "current_temperature" || attribute == "target_temp_cooling" || attribute == "target_temp_heating")
			{
				unit = UnitSystem.Temperature;
				return true;
			}
			unit = null;
			return false;
		}
	}
}
