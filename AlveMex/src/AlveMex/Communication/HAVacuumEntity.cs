/*
 * Turns a requested change to a vacuum entity's attribute into a Home Assistant service call.
 * SetVariableFromView accepts only the "fan_speed" and "state" attributes, and for "state" the
 * target value picks the service, for example "paused" calls "pause". Before each call, the
 * bitmask from the entity's "supported_features" attribute is checked, and an exception is thrown
 * if the needed flag is absent.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using System.Threading;

namespace AlveMex.Communication
{
    class HAVacuumEntity : HAEntity
    {
        /// <summary>
        /// Re-read from Attributes on every access, so it follows the latest entity state; a null
        /// value becomes the enum value 0.
        /// </summary>
        public HAVacuumFeatures SupportedFeatures => (HAVacuumFeatures)((int?)Attributes["supported_features"]).GetValueOrDefault();

        public HAVacuumEntity(string entityId) : base(entityId)
        {
        }

        /// <summary>
        /// HasFlag is true only when every bit of feature is also set in supportedFeatures; the
        /// message shows the flag's numeric value, not its name.
        /// </summary>
        private void EnsureFeatureSupported(HAVacuumFeatures supportedFeatures, HAVacuumFeatures feature)
        {
            if(!supportedFeatures.HasFlag(feature))
            {
                throw new Exception($"Feature '{(int)feature}' not supported");
            }
        }

        /// <summary>
        /// Every branch checks features before awaiting CallService, so an unsupported request
        /// throws before any service call is made; unknown attributes or state values throw
        /// NotSupportedException.
        /// </summary>
        public override async Task SetVariableFromView(HomeAssistantVariable variable, string value, CancellationToken cancellationToken)
        {
            switch (variable.Attribute)
            {
                case "fan_speed":
                    EnsureFeatureSupported(SupportedFeatures, HAVacuumFeatures.SUPPORT_FAN_SPEED);
                    // The requested fan speed string is passed through unchanged as the service's
                    // "fan_speed" field.
                    await CallService("set_fan_speed", new Dictionary<string, JToken>
                    {
                        { "fan_speed", value }
                    }, cancellationToken);
                    break;
                case "state":
                    switch (value)
                    {
                        case "on":
                            EnsureFeatureSupported(SupportedFeatures, HAVacuumFeatures.SUPPORT_TURN_ON);
                            await CallService("turn_on", cancellationToken);
                            break;
                        case "off":
                            EnsureFeatureSupported(SupportedFeatures, HAVacuumFeatures.SUPPORT_TURN_OFF);
                            await CallService("turn_off", cancellationToken);
                            break;
                        case "idle":
                            EnsureFeatureSupported(SupportedFeatures, HAVacuumFeatures.SUPPORT_STOP);
                            await CallService("stop", cancellationToken);
                            break;
                        case "cleaning":
                            // START is preferred. If only TURN_ON is supported, "turn_on" is used
                            // instead, and if neither is supported the request fails.
                            if (SupportedFeatures.HasFlag(HAVacuumFeatures.SUPPORT_START))
                            {
                                await CallService("start", cancellationToken);
                            }
                            else if (SupportedFeatures.HasFlag(HAVacuumFeatures.SUPPORT_TURN_ON))
                            {
                                await CallService("turn_on", cancellationToken);
                            }
                            else
                            {
                                throw new Exception("'start' not supported");
                            }
                            break;
                        case "paused":
                            EnsureFeatureSupported(SupportedFeatures, HAVacuumFeatures.SUPPORT_PAUSE);
                            await CallService("pause", cancellationToken);
                            break;
                        // Both "docked" and "returning" map to "return_to_base", because no
                        // separate service reaches either state here.
                        case "docked":
                        case "returning":
                            EnsureFeatureSupported(SupportedFeatures, HAVacuumFeatures.SUPPORT_RETURN_HOME);
                            await CallService("return_to_base", cancellationToken);
                            break;
                        case "locate":
                            EnsureFeatureSupported(SupportedFeatures, HAVacuumFeatures.SUPPORT_LOCATE);
                            await CallService("locate", cancellationToken);
                            break;
                        default:
                            throw new NotSupportedException();
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
