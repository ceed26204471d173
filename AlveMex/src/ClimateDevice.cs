/*
 * Connects climate variables to Home Assistant style service calls and reads them back from the
 * entity's attributes. SetValueAsync picks a service by variable attribute. TryGetProperty reads
 * values through the same rules, so writes and reads agree. The current state decides which field
 * a target temperature uses: "auto" and "heat_cool" use the high/low pair, while "cool" or "heat"
 * use the single "temperature". Mode lists are shown capitalized, with "heat_cool" shown as
 * "Auto".
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal sealed class ClimateDevice : ActionHandlerBase
{
	public ClimateDevice(string a) : base(a)
	{
	}

	/// <summary>
	/// Returns null for null or empty input, otherwise upper-cases only the first character, for
	/// example "fan_only" becomes "Fan_only".
	/// </summary>
	private string Capitalize(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return null;
		}
		return char.ToUpper(text.First<char>()).ToString() + text.Substring(1);
	}

	public override async Task SetValueAsync(HomeAssistantVariableItem variable, string value, CancellationToken cancellationToken)
	{
		switch (variable.Attribute())
		{
			case "preset_mode":
				await CallServiceAsync("set_preset_mode", new Dictionary<string, JToken> { { "preset_mode", value } }, cancellationToken);
				break;
			case "state":
				JArray hvacModes = GetAttributes()?["hvac_modes"] as JArray;
				// "auto" is sent unchanged only when hvac_modes lists it. Otherwise it becomes
				// "heat_cool": with modes ["off","cool","heat_cool"], value "auto" sends
				// "heat_cool". Any other value, such as "heat", passes through as is.
				string mode = value != "auto" || hvacModes.Any(m => (string)m == "auto") ? value : "heat_cool";
				await CallServiceAsync("set_hvac_mode", new Dictionary<string, JToken> { { "hvac_mode", mode } }, cancellationToken);
				break;
			case "target_temp_cooling":
				// The cooling target maps to target_temp_high in dual-setpoint states and to
				// temperature in "cool". In any other state, such as "heat" or "off", it throws
				// instead of calling a service.
				switch (GetState())
				{
					case "auto":
					case "heat_cool":
						await CallServiceAsync("set_temperature", new Dictionary<string, JToken> { { "target_temp_high", double.Parse(value) } }, cancellationToken);
						break;
					case "cool":
						await CallServiceAsync("set_temperature", new Dictionary<string, JToken> { { "temperature", double.Parse(value) } }, cancellationToken);
						break;
					default:
						throw new NotSupportedException("Not valid when hvac_mode is '" + GetState() + "'");
				}
				break;
			case "target_temp_heating":
				// The heating target mirrors the cooling case: target_temp_low in dual-setpoint
				// states, temperature in "heat", and an exception otherwise.
				switch (GetState())
				{
					case "auto":
					case "heat_cool":
						await CallServiceAsync("set_temperature", new Dictionary<string, JToken> { { "target_temp_low", double.Parse(value) } }, cancellationToken);
						break;
					case "heat":
						await CallServiceAsync("set_temperature", new Dictionary<string, JToken> { { "temperature", double.Parse(value) } }, cancellationToken);
						break;
					default:
						throw new NotSupportedException("Not valid when hvac_mode is '" + GetState() + "'");
				}
				break;
			case "fan_mode":
				await CallServiceAsync("set_fan_mode", new Dictionary<string, JToken> { { "fan_mode", value } }, cancellationToken);
				break;
			default:
				// An attribute not handled above is rejected, so no service call is made for it.
				throw new NotSupportedException();
		}
	}

	protected override bool IsStateProperty(string a)
	{
		// The two target temperatures are reported as non-state properties, and every other
		// attribute name counts as state.
		return a != "target_temp_cooling" && a != "target_temp_heating";
	}

	protected override bool TryGetProperty(string a, out object out2)
	{
		switch (a)
		{
			// If the attributes or the list are missing, out2 is null but the method still returns
			// true.
			case "hvac_modes":
				JArray hvacModes = GetAttributes()?["hvac_modes"] as JArray;
				out2 = hvacModes?.Select(FormatHvacMode).ToArray();
				return true;
			case "fan_modes":
				JArray fanModes = GetAttributes()?["fan_modes"] as JArray;
				out2 = fanModes?.Select(FormatFanMode).ToArray();
				return true;
			case "target_temp_cooling":
				// In a state with no cooling target, for example "heat", the property is still
				// claimed with a null value rather than reported as unknown.
				switch (GetState())
				{
					case "auto":
					case "heat_cool":
						out2 = (double?)GetAttributes()?["target_temp_high"];
						return true;
					case "cool":
						out2 = (double?)GetAttributes()?["temperature"];
						return true;
					default:
						out2 = null;
						return true;
				}
			case "target_temp_heating":
				switch (GetState())
				{
					case "auto":
					case "heat_cool":
						out2 = (double?)GetAttributes()?["target_temp_low"];
						return true;
					case "heat":
						out2 = (double?)GetAttributes()?["temperature"];
						return true;
					default:
						out2 = null;
						return true;
				}
			// Only names not handled above return false.
			default:
				out2 = null;
				return false;
		}
	}

	protected override bool TryGetStringProperty(string a, out string out2)
	{
		// The three temperature properties take their unit string from the settings, so they show
		// the configured temperature unit.
		if (a == "current_temperature" || a == "target_temp_cooling" || a == "target_temp_heating")
		{
			out2 = base.GetSettings().GetTemperatureUnit();
			return true;
		}
		out2 = null;
		return false;
	}

	private string FormatHvacMode(JToken token)
	{
		// "heat_cool" is shown as "Auto", matching the "auto" to "heat_cool" mapping used when
		// setting the state.
		if (!((string)token == "heat_cool"))
		{
			return this.Capitalize((string)token);
		}
		return "Auto";
	}

	private string FormatFanMode(JToken token)
	{
		return this.Capitalize((string)token);
	}
}
