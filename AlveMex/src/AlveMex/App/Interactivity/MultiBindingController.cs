/*
 * Combines several device variables into one string value described by a MultiBinding. Switch
 * detaches the current variables, reuses or creates one Variable per binding index, points each at
 * its binding's variable name and subscribes to its changes. Every change recomputes the combined
 * value through the MultiBinding and raises ValueChanged only when the string differs. Variables
 * created by Switch receive the controller stored by Initialize.
 */
using AlveMex.Communication;
using System;
using System.Collections.Generic;

namespace AlveMex.App.Interactivity
{
    internal class MultiBindingController
    {
        #region Fields

        private IDeviceContextController _contextController;
        /// <summary>
        /// Keyed by binding index; entries survive switches and are reused, so it can hold more
        /// entries than the current MultiBinding has bindings.
        /// </summary>
        private Dictionary<int, Variable> _variables;

        #endregion

        #region Events

        public event EventHandler ValueChanged;

        #endregion

        #region Properties

        public string Value { get; private set; }
        public MultiBinding MultiBinding { get; private set; }

        public Dictionary<int, Variable> Variables
        {
            get
            {
                if (_variables == null)
                    _variables = new Dictionary<int, Variable>();

                return _variables;
            }
        }

        #endregion

        #region Methods

        public void Initialize(IDeviceContextController deviceContext)
        {
            _contextController = deviceContext;
        }

        public void Switch(MultiBinding multiBinding)
        {
            MultiBinding = multiBinding;

            // Every variable, including leftovers past the new binding count, is unsubscribed
            // first; this also keeps a reused variable from being subscribed twice below.
            foreach (var variable in Variables.Values)
            {
                variable.VariableChanged -= Variable_VariableChanged;

                if (variable.VariableName != null)
                    variable.Switch(null);
            }

            if (MultiBinding != null)
            {
                for(int i=0; i < MultiBinding.Bindings.Count; i++)
                {
                    var variableName = MultiBinding.Bindings[i].Variable;

                    if (!Variables.TryGetValue(i, out Variable variable))
                    {
                        variable = new Variable(null, false);
                        variable.Initialize(_contextController);
                        Variables.Add(i, variable);
                    }

                    variable.Switch(variableName);
                    variable.VariableChanged += Variable_VariableChanged;
                }
            }

            // Also runs when multiBinding is null: the count becomes 0, Value becomes null, and
            // ValueChanged fires if it was not null before.
            UpdateValue();
        }

        void UpdateValue()
        {
            // Only indices below the current binding count are read, so leftover variables beyond
            // it never affect the value.
            var bindingsCount = MultiBinding?.Bindings?.Count ?? 0;
            var variableValues = new BaseDeviceVariable[bindingsCount];

            for(int i=0; i < bindingsCount; i++)
            {
                if (Variables.TryGetValue(i, out Variable variable))
                {
                    variableValues[i] = variable.BaseVariable;
                }
                else
                {
                    variableValues[i] = null;
                }
            }

            var value = MultiBinding?.GetMultiBindingValue(variableValues);

            if (Value != value)
            {
                Value = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Variable_VariableChanged(object sender, string e)
        {
            UpdateValue();
        }

        #endregion
    }
}
