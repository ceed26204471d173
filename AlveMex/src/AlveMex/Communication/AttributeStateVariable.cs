/*
 * Turns a device attribute into display text by pairing a source value variable with a unit
 * variable, both looked up by name from the variable data. The constructor resolves the two
 * variables, computes the first display text and subscribes to the value variable's changes; each
 * change runs UpdateVariableValue again, which picks a unit and writes both the unit and the
 * formatted text. Edits from the view go straight to the service, except cooling and heating
 * setpoints, which are debounced through a shared cancellation source so rapid edits send only the
 * last value. Dispose must run to detach the change handler from DeviceService.Current.
 */
using AlveMex.Data;
using SourceDeviceCapability = AlveMex.Data.DeviceAttribute;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    internal class AttributeStateVariable : IInternalVariable
    {
        /// <summary>
        /// Holds the pending debounced setpoint send; null when none is waiting. It is replaced on
        /// each setpoint edit and cleared by ResetDelayedSetCTS.
        /// </summary>
        private CancellationTokenSource _delayedSetCTS;

        public new Data.AttributeStateVariable Data => base.Data as Data.AttributeStateVariable;

        public BaseDeviceVariable ValueVariable { get; private set; }

        public BaseDeviceVariable UnitVariable { get; private set; }

        /// <summary>
        /// The typed value is the source variable's, not this variable's formatted text with a
        /// unit, so callers get the raw reading.
        /// </summary>
        internal override object GetTypedValue(bool forJavaScript)
        {
            return ValueVariable?.GetTypedValue(forJavaScript);
        }

        public AttributeStateVariable(Data.AttributeStateVariable variableData)
            : base(variableData)
        {
            ValueVariable = Service.GetVariable(Data.ValueVariable.Name);
            UnitVariable = Service.GetVariable(Data.UnitVariable.Name);
            UpdateVariableValue();
            // The handler is keyed by the value variable's name, so Dispose must remove it with
            // the same name.
            DeviceService.Current?.AddVariableChanged(ValueVariable?.Name, OnInputVariableChanged);
        }

        public override IEnumerable<BaseDeviceVariable> GetChildVariables()
        {
            // The value variable and all its descendants come first, then the unit variable.
            if (ValueVariable != null)
            {
                yield return ValueVariable;
                foreach (var variable in ValueVariable.GetChildVariables())
                {
                    yield return variable;
                }
            }
            yield return UnitVariable;
        }

        public override void Dispose()
        {
            base.Dispose();
            // The handler is removed before ValueVariable is cleared, because the variable's name
            // is the key; clearing first would pass a null name.
            DeviceService.Current?.RemoveVariableChanged(ValueVariable?.Name, OnInputVariableChanged);
            ValueVariable = null;
            UnitVariable = null;
        }

        private void OnInputVariableChanged(object sender, VariableChangedArgs e)
        {
            UpdateVariableValue();
        }

        private void UpdateVariableValue()
        {
            // Both variables are required; if either name did not resolve, no display text is
            // written.
            if (ValueVariable != null && UnitVariable != null)
            {
                var value = ValueVariable.VariableValue;
                // An empty source value clears both the unit and the display text rather than
                // showing a bare unit.
                if (!string.IsNullOrEmpty(value))
                {
                    string unit;
                    // Sensor attributes always take the source variable's own unit. Other
                    // attributes use the GetUnit table, and the source unit overrides it only when
                    // the table knows the attribute, so an attribute missing from the table keeps
                    // null and shows the bare value.
                    if (Data.Attribute == nameof(SourceDeviceCapability.Sensor))
                    {
                        unit = ValueVariable.Unit;
                    }
                    else
                    {
                        unit = GetUnit(Data.Device.Id, Data.Attribute);
                        if (unit != null && !string.IsNullOrEmpty(ValueVariable.Unit))
                        {
                            unit = ValueVariable.Unit;
                        }
                    }
                    string variableValue;
                    // Worked cases: Humidity "45" gives "45%"; Temperature "72" with no source
                    // unit gives "F" and "72°"; a source unit of "C" gives "72°" with "C" in the
                    // unit variable; Power "12" gives "12 W".
                    switch (unit)
                    {
                        case "":
                        case null:
                            variableValue = value;
                            break;
                        case "%":
                            variableValue = value + unit;
                            break;
                        case "F":
                        case "C":
                            variableValue = value + "°";
                            break;
                        default:
                            variableValue = value + " " + unit;
                            break;
                    }
                    UnitVariable.SetVariable(unit);
                    SetVariable(variableValue);
                }
                else
                {
                    UnitVariable.SetVariable(string.Empty);
                    SetVariable(string.Empty);
                }
            }
        }

        /// <summary>
        /// Setpoint edits are debounced: any earlier pending send is cancelled, the new value is
        /// shown at once through ApplyPendingChange, and the send waits 2.5 s. Three quick taps
        /// therefore send only the third value, 2.5 s after it. All other attributes are sent
        /// immediately.
        /// </summary>
        public override async Task SetVariableFromView(string value)
        {
            switch (Data.Attribute)
            {
                case nameof(SourceDeviceCapability.CoolingSetpoint):
                case nameof(SourceDeviceCapability.HeatingSetpoint):
                    ResetDelayedSetCTS();
                    _delayedSetCTS = new CancellationTokenSource();
                    ValueVariable?.ApplyPendingChange(value);
                    // Not awaited: DelayedSet is async void, so SetVariableFromView returns before
                    // the send happens.
                    DelayedSet(value, _delayedSetCTS.Token);
                    break;
                default:
                    await Service.SetVariableValueAsync(ValueVariable?.Name, value);
                    break;
            }
        }

        private async void DelayedSet(string value, CancellationToken cancellationToken)
        {
            try
            {
                // When a newer edit cancels this token, Delay throws and the outer catch ends the
                // method quietly without sending.
                await Task.Delay(2500, cancellationToken);
                try
                {
                    await Service.SetVariableValueAsync(ValueVariable?.Name, value);
                }
                catch (Exception ex)
                {
                    // Send failures are shown as a toast unless they come from cancellation.
                    if (!cancellationToken.IsCancellationRequested &&
                        !(ex is TaskCanceledException) && !(ex is OperationCanceledException))
                    {
                        DeviceService.Current.DisplayToast(ex.Message);
                    }
                }
                // This is reached only after a send that was not cancelled during the delay. By
                // then a newer edit may have replaced the field, in which case that newer source
                // is left alone here.
                if (_delayedSetCTS != null && _delayedSetCTS.Token == cancellationToken)
                {
                    ResetDelayedSetCTS();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Cancels a pending delay if it is still running, then disposes the source and clears the
        /// field so the next edit starts fresh.
        /// </summary>
        private void ResetDelayedSetCTS()
        {
            if (_delayedSetCTS != null)
            {
                if (!_delayedSetCTS.IsCancellationRequested)
                {
                    _delayedSetCTS.Cancel();
                }
                _delayedSetCTS.Dispose();
                _delayedSetCTS = null;
            }
        }

        /// <summary>
        /// Maps an attribute name to a fixed unit symbol; unknown attributes return null, which
        /// makes UpdateVariableValue show the value with no unit. Every temperature attribute maps
        /// to "F", which is rendered as a degree sign.
        /// </summary>
        internal virtual string GetUnit(string deviceId, string attribute)
        {
            switch (attribute)
            {
                case nameof(SourceDeviceCapability.Battery):
                case nameof(SourceDeviceCapability.Humidity):
                case nameof(SourceDeviceCapability.Level):
                case nameof(SourceDeviceCapability.Volume):
                    return "%";
                case nameof(SourceDeviceCapability.Temperature):
                case nameof(SourceDeviceCapability.CoolingSetpoint):
                case nameof(SourceDeviceCapability.HeatingSetpoint):
                case nameof(SourceDeviceCapability.MinimumTemperature):
                case nameof(SourceDeviceCapability.MaximumTemperature):
                    return "F";
                case nameof(SourceDeviceCapability.CarbonDioxide):
                    return "ppm";
                case nameof(SourceDeviceCapability.ColorTemperature):
                    return "K";
                case nameof(SourceDeviceCapability.Energy):
                    return "kWh";
                case nameof(SourceDeviceCapability.Power):
                    return "W";
                case nameof(SourceDeviceCapability.Voltage):
                    return "V";
                case nameof(SourceDeviceCapability.Current):
                    return "A";
                case nameof(SourceDeviceCapability.Illuminance):
                    return "lux";
                case nameof(SourceDeviceCapability.Rssi):
                    return "dBm";
                case "Bass":
                case "Treble":
                case "VolumeDecibel":
                case "SoundLevel":
                    return "dB";
                case "Pressure":
                    return "psi";
                case "Wind":
                case "WindGust":
                    return "MPH";
                case "PrecipitationLevel":
                    return "in";
                case "PrecipitationRate":
                    return "in/h";
                default:
                    return null;
            }
        }
    }
}
