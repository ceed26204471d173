/*
 * Evaluates the triggers attached to a Xamarin.Forms element and applies their setters. Initialize
 * sorts the triggers: each event trigger joins the one event controller for its event name, while
 * data, multi-data and property triggers register the variables, bound properties and element
 * properties they watch and have their setter values converted once. A change to any watched
 * source reruns CheckConditions, which gathers setter values from the true triggers and writes
 * them to every property a setter targets, falling back to that property's default. Triggers must
 * be added before Initialize to be wired to their sources.
 */
using AlveMex.Communication;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using System.ComponentModel;
using AlveMex.App.PropertyControllers;
using Xamarin.Forms;

namespace AlveMex.App.Interactivity
{
    internal class TriggerCollection
    {
        #region Fields

        private List<TriggerBase> _triggers;
        private ElementController _viewController;
        /// <summary>
        /// BindableProperty names whose PropertyChanged on the element reruns evaluation.
        /// </summary>
        private List<string> _monitoredProperties;
        private List<PropertyControllerBase> _monitoredDataTriggerProperties;
        private Dictionary<string, Variable> _monitoredVariables;

        /// <summary>
        /// Setter property name to its controller; only these properties are written by
        /// CheckConditions, each reset to its default when no true trigger sets it.
        /// </summary>
        private Dictionary<string, PropertyControllerBase> _properties;
        /// <summary>
        /// One controller per event name, shared by all event triggers naming that event.
        /// </summary>
        private Dictionary<string, EventControllerBase> _eventControllers;

        /// <summary>
        /// Cancels an evaluation still in progress when a new one starts.
        /// </summary>
        private CancellationTokenSource _cts;

        #endregion

        #region Constructors

        public TriggerCollection()
        {
            _triggers = new List<TriggerBase>();
            _eventControllers = new Dictionary<string, EventControllerBase>();
        }

        #endregion

        #region Methods

        public void AddTrigger(TriggerBase trigger)
        {
            _triggers.Add(trigger);
        }

        /// <summary>
        /// Runs on the main thread without being awaited and swallows any exception, whereas Loaded
        /// and Unloaded propagate errors to the awaiting caller.
        /// </summary>
        public void RunIdleEvents()
        {
            if (_eventControllers.TryGetValue("Idle", out EventControllerBase eventController))
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        await eventController.ExecuteEvent();
                    }
                    catch
                    {
                    }
                });
            }
        }

        public async Task RunLoadedEvents()
        {
            await RunEvents("Loaded");
        }

        public async Task RunUnloadedEvents()
        {
            await RunEvents("Unloaded");
        }

        /// <summary>
        /// An event name with no controller does nothing.
        /// </summary>
        public async Task RunEvents(string eventName)
        {
            if (_eventControllers.TryGetValue(eventName, out EventControllerBase eventController))
            {
                await eventController.ExecuteEvent();
            }
        }

        public void Initialize(ElementController viewController, IDeviceContextController pageViewController)
        {
            _viewController = viewController;
            _monitoredProperties = new List<string>();
            _monitoredDataTriggerProperties = new List<PropertyControllerBase>();
            _monitoredVariables = new Dictionary<string, Variable>();
            _properties = new Dictionary<string, PropertyControllerBase>();

            foreach (var trigger in _triggers)
            {
                if (trigger is EventTrigger eventTrigger)
                {
                    if (!string.IsNullOrEmpty(eventTrigger.Event))
                    {
                        // The first trigger for an event name creates its controller; later
                        // triggers with the same name are added to it.
                        if (!_eventControllers.TryGetValue(eventTrigger.Event, out EventControllerBase eventController))
                        {
                            switch (eventTrigger.Event)
                            {
                                // These three names are run through this class's Run methods
                                // rather than through a named element event.
                                case "Idle":
                                case "Loaded":
                                case "Unloaded":
                                    eventController = new ManualEventController(_viewController);
                                    break;

                                default:
                                    eventController = new EventController(_viewController, eventTrigger.Event);
                                    break;
                            }

                            _eventControllers.Add(eventTrigger.Event, eventController);
                        }

                        eventController.AddEventTrigger(eventTrigger);
                    }
                }
                else if (trigger is DataTrigger dataTrigger)
                {
                    if (dataTrigger.Binding is VariableBinding varBinding)
                    {
                        MonitorVariable(varBinding.Variable, pageViewController);
                    }
                    else if (dataTrigger.Binding is PropertyBinding propertyBinding)
                    {
                        MonitorDataTriggerProperty(propertyBinding);
                    }

                }
                else if (trigger is MultiDataTrigger multiDataTrigger)
                {
                    foreach (var condition in multiDataTrigger.Conditions)
                    {
                        if (condition.Binding is VariableBinding varBinding)
                        {
                            MonitorVariable(varBinding.Variable, pageViewController);
                        }
                        else if (condition.Binding is PropertyBinding propertyBinding)
                        {
                            MonitorDataTriggerProperty(propertyBinding);
                        }
                    }
                }
                else if (trigger is Trigger propertyTrigger)
                {
                    // A property trigger whose property is not in the element's Properties is not
                    // monitored. Its comparison value is converted here once so CheckConditions
                    // compares typed values.
                    if (viewController.Properties.TryGetValue(propertyTrigger.Property, out PropertyControllerBase pc))
                    {
                        propertyTrigger.ActualValue = pc.ConvertPropertyValue(propertyTrigger.PropertyValue);

                        // The BindableProperty name is stored, since View_PropertyChanged matches
                        // it against e.PropertyName rather than the trigger's Property key.
                        var propertyName = pc.BindableProperty.PropertyName;

                        if (!_monitoredProperties.Contains(propertyName))
                            _monitoredProperties.Add(propertyName);
                    }
                }

                // Event trigger setters belong to their event controller, not to condition
                // evaluation.
                if (trigger is EventTrigger)
                    continue;

                foreach (var setter in trigger.Setters)
                {
                    // The indexer throws KeyNotFoundException if a setter names a property the
                    // element does not expose.
                    var pc = viewController.Properties[setter.Property];

                    setter.ActualValue = pc.ConvertPropertyValue(setter.PropertyValue);

                    // Several triggers may set the same property; it is registered once.
                    if (!_properties.ContainsKey(setter.Property))
                        _properties.Add(setter.Property, pc);
                }
            }

            // Subscribed after all registration, then an immediate evaluation sets the initial
            // property values.
            _viewController.Element.PropertyChanged += View_PropertyChanged;

            CheckConditions();
        }

        private void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(_monitoredProperties.Contains(e.PropertyName))
            {
                CheckConditions();
            }
        }

        private void MonitorVariable(string variable, IDeviceContextController pageViewController)
        {
            // One Variable per variable name, shared by every data trigger and condition that
            // reads it.
            if (!_monitoredVariables.ContainsKey(variable))
            {
                var var = new Variable(variable, true);
                var.Initialize(pageViewController);
                var.VariableChanged += (a, b) =>
                {
                    CheckConditions();
                };

                _monitoredVariables.Add(variable, var);
            }
        }

        private void MonitorDataTriggerProperty(PropertyBinding propertyBinding)
        {
            var pc = PropertyControllerBase.GetPropertyController(_viewController.ContextController, propertyBinding);

            // Skips a controller already monitored, so its ValueChanged gets one handler.
            if(pc != null && !_monitoredDataTriggerProperties.Contains(pc))
            {
                pc.ValueChanged += (a, b) =>
                    {
                        CheckConditions();
                    };

                _monitoredDataTriggerProperties.Add(pc);
            }
        }

        /// <summary>
        /// Each call cancels the previous token before evaluating synchronously. Writing a setter
        /// value can raise PropertyChanged and re-enter this method; the nested pass cancels the
        /// outer one, which then stops instead of writing values computed from an older state.
        /// </summary>
        private void CheckConditions()
        {
            if (_cts != null)
            {
                _cts.Cancel();
                _cts.Dispose();
                _cts = null;
            }

            _cts = new CancellationTokenSource();
            CheckConditions(_cts.Token);
        }

        private void CheckConditions(CancellationToken cancellationToken)
        {
            // Later true triggers overwrite earlier ones for the same property: if triggers A then
            // B are both true and set Opacity to 0.5 and 1, Opacity becomes 1.
            var properties = new Dictionary<string, object>();

            foreach (var trigger in _triggers)
            {
                if (cancellationToken.IsCancellationRequested)
                    return;

                //Datatrigger
                bool triggerIsTrue = false;

                if (trigger is DataTrigger dataTrigger)
                {
                    if (dataTrigger.Binding is VariableBinding dataVarBinding)
                    {
                        triggerIsTrue = IsConditionTrue(dataVarBinding, dataTrigger.Value, dataTrigger.IsRegularExpression);
                    }
                    else if (dataTrigger.Binding is PropertyBinding dataPropertyBinding)
                    {
                        triggerIsTrue = IsConditionTrue(dataPropertyBinding, dataTrigger.Value, dataTrigger.IsRegularExpression);
                    }
                }
                //Multidatatrigger
                else if (trigger is MultiDataTrigger multiDataTrigger)
                {
                    // A multi-data trigger with no conditions is never true; otherwise all
                    // conditions must hold, and conditions after the first false one are not
                    // evaluated.
                    if (multiDataTrigger.Conditions.Count > 0)
                    {
                        triggerIsTrue = true;

                        foreach (var condition in multiDataTrigger.Conditions)
                        {
                            if (triggerIsTrue)
                            {
                                if (condition.Binding is VariableBinding dataVarBinding)
                                {
                                    triggerIsTrue = IsConditionTrue(dataVarBinding, condition.Value, condition.IsRegularExpression);
                                }
                                else if (condition.Binding is PropertyBinding dataPropertyBinding)
                                {
                                    triggerIsTrue = IsConditionTrue(dataPropertyBinding, condition.Value, condition.IsRegularExpression);
                                }
                            }
                        }
                    }
                }
                //Trigger
                else if (trigger is Trigger propertyTrigger)
                {
                    if (_viewController.Properties.TryGetValue(propertyTrigger.Property, out PropertyControllerBase pc))
                    {
                        // Compares the current property value with the value converted in
                        // Initialize.
                        triggerIsTrue = ConditionEvaluator.AreEqual(pc.GetValue(), propertyTrigger.ActualValue);
                    }
                }

                if (triggerIsTrue)
                {
                    foreach (var setter in trigger.Setters)
                    {
                        properties[setter.Property] = setter.ActualValue;
                    }
                }
            }

            foreach (var kvp in _properties)
            {
                if (cancellationToken.IsCancellationRequested)
                    return;

                // A property no true trigger sets reverts to its default, so a trigger that
                // becomes false undoes its setters.
                if (!properties.TryGetValue(kvp.Key, out object value))
                {
                    value = kvp.Value.DefaultValue;
                }

                kvp.Value.SetValueOrBinding(value);
            }
        }

        public bool IsConditionTrue(VariableBinding binding, string conditionValue, bool isRegularExpression)
        {
            // A variable that was not registered by Initialize makes the condition false.
            if(_monitoredVariables.TryGetValue(binding.Variable, out Variable variable))
            {
                return ConditionEvaluator.IsConditionTrue(variable.VariableValue, conditionValue, isRegularExpression);
            }

            return false;
        }

        public bool IsConditionTrue(PropertyBinding binding, string conditionValue, bool isRegularExpression)
        {
            return ConditionEvaluator.IsConditionTrue(_viewController.ContextController, binding, conditionValue, isRegularExpression);
        }

        #endregion
    }
}
