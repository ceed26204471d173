/*
 * Maps a Home Assistant alarm panel between AlveMex's view values and Home Assistant services.
 * Writes accept only the "state" attribute and turn each lowercase state name into the matching
 * alarm_* service call. Reads add one derived attribute, "supported_security_states". It is built
 * from the supported_features bit mask, falling back to all six modes when the mask is missing or
 * zero.
 */
namespace AlveMex.Communication
{
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Threading.Tasks;

	internal class HAAlarmControlPanelEntity : HAEntity
	{
		/// <summary>
		/// Used when supported_features is absent or 0, so the view still gets every mode, in the
		/// same order GetSupportedModes produces.
		/// </summary>
		static readonly string[] DefaultModes = new[] { "ArmedAway", "ArmedCustomBypass", "ArmedHome", "ArmedNight", "Disarmed", "Triggered" };

		public HAAlarmControlPanelEntity(String entityId)
			: base(entityId) { }

		/// <summary>
		/// Builds the mode list in a fixed order and adds only the modes whose feature flag is set.
		/// "Disarmed" is always included, even for an empty mask. For example, a mask with only the
		/// away and home flags gives ["ArmedAway", "ArmedHome", "Disarmed"].
		/// </summary>
		string[] GetSupportedModes(HAAlarmControlPanelFeatures supportedFeatures)
		{
			List<string> list = new List<string>();
			if (supportedFeatures.HasFlag(HAAlarmControlPanelFeatures.SUPPORT_ALARM_ARM_AWAY))
			{
				list.Add("ArmedAway");
			}
			if (supportedFeatures.HasFlag(HAAlarmControlPanelFeatures.SUPPORT_ALARM_ARM_CUSTOM_BYPASS))
			{
				list.Add("ArmedCustomBypass");
			}
			if (supportedFeatures.HasFlag(HAAlarmControlPanelFeatures.SUPPORT_ALARM_ARM_HOME))
			{
				list.Add("ArmedHome");
			}
			if (supportedFeatures.HasFlag(HAAlarmControlPanelFeatures.SUPPORT_ALARM_ARM_NIGHT))
			{
				list.Add("ArmedNight");
			}
			list.Add("Disarmed");
			if (supportedFeatures.HasFlag(HAAlarmControlPanelFeatures.SUPPORT_ALARM_TRIGGER))
			{
				list.Add("Triggered");
			}
			return list.ToArray();
		}

		/// <summary>
		/// Any attribute other than "state", and any value outside the six known states, throws
		/// NotSupportedException before a service is called.
		/// </summary>
		public override async Task SetVariableFromView(HomeAssistantVariable variable, string value, CancellationToken cancellationToken)
		{
			if (variable.Attribute != "state")
			{
				throw new NotSupportedException();
			}
			switch (value)
			{
				case "disarmed":
				{
					await CallService("alarm_disarm", cancellationToken);
					break;
				}
				case "armed_custom_bypass":
				{
					await CallService("alarm_arm_custom_bypass", cancellationToken);
					break;
				}
				case "armed_home":
				{
					await CallService("alarm_arm_home", cancellationToken);
					break;
				}
				case "armed_away":
				{
					await CallService("alarm_arm_away", cancellationToken);
					break;
				}
				case "armed_night":
				{
					await CallService("alarm_arm_night", cancellationToken);
					break;
				}
				case "triggered":
				{
					await CallService("alarm_trigger", cancellationToken);
					break;
				}
				default:
				{
					throw new NotSupportedException();
				}
			}
		}

		protected override bool TryGetCustomAttribute(string attribute, out Object value)
		{
			if (attribute == "supported_security_states")
			{
				// A missing attribute or null token casts to a null Int32? and becomes 0, which
				// selects DefaultModes on the next line.
				Int32 supportedFeatures = (Int32?)(Attributes?["supported_features"]) ?? 0;
				value = (supportedFeatures != 0) ? GetSupportedModes((HAAlarmControlPanelFeatures)supportedFeatures) : DefaultModes;
				return true;
			}
			value = null;
			return false;
		}
	}
}
