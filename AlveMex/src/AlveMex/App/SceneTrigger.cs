/*
 * Tracks whether a bound variable's value meets a condition and raises IsActiveChanged when that
 * result flips. Initialize reads the starting value, hooks the change handler and subscribes, and
 * later changes then flow through OnVariableChanged into UpdateValue, which re-evaluates with
 * ConditionEvaluator. Dispose undoes the hook and the subscription.
 */
using AlveMex.App.Interactivity;
using System;

namespace AlveMex.App
{
    internal class SceneTrigger
    {
        string _actualVariableName;
        string _variableValue;

        public SceneTrigger(IBinding variable, string value, bool isRegularExpression)
        {
            this.Binding = variable;
            this.Value = value;
            IsRegularExpression = isRegularExpression;
        }

        internal event EventHandler IsActiveChanged;

        internal string Value { get; }
        internal IBinding Binding { get; }

        internal bool IsActive { get; private set; }

        internal bool IsRegularExpression { get; }

        /// <summary>
        /// Subscription id from the comm service; it stays -1 until Initialize handles a variable
        /// binding.
        /// </summary>
        long _identity = -1L;

        public void Initialize()
        {
            // Other binding kinds are never subscribed and stay inactive, which also makes Dispose
            // do nothing for them.
            if (Binding is VariableBinding binding)
            {
                string fullname = binding.Variable;
                if (App.CommService.IsAttributeStateVariable(fullname))
                {
                    fullname = fullname + ".Value";
                }
                _actualVariableName = fullname;
                _identity = App.CommService.GenerateSubscribeId();
                // The current value is read before the handler is attached, so IsActive is right
                // even if no change ever arrives.
                UpdateValue(App.CommService.GetVariableValue(_actualVariableName));
                App.CommService.AddVariableChanged(_actualVariableName, OnVariableChanged);
                App.CommService.SubscribeVariable(_identity, _actualVariableName);
            }
        }

        public void Dispose()
        {
            if (_actualVariableName != null)
            {
                App.CommService.RemoveVariableChanged(_actualVariableName, OnVariableChanged);
                App.CommService.UnsubscribeVariable(_identity, _actualVariableName);
                _actualVariableName = null;
            }
        }

        bool Evaluate()
        {
            return ConditionEvaluator.IsConditionTrue(_variableValue, Value, IsRegularExpression);
        }

        void OnVariableChanged(object sender, Communication.VariableChangedArgs e)
        {
            if (_actualVariableName == e.Name)
            {
                UpdateValue(e.Value);
            }
        }

        void UpdateValue(string newValue)
        {
            // Null, the literal "Unknown" and a repeat of the last value are ignored, so none of
            // them can flip the trigger; since IsActive starts false, the first value that matches
            // raises the event.
            if (newValue != null && newValue != "Unknown" && _variableValue != newValue)
            {
                _variableValue = newValue;
                bool value = Evaluate();
                if (value != IsActive)
                {
                    IsActive = value;
                    IsActiveChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
