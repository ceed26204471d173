/*
 * Writes a value into either a communication-service variable or a property of a named child
 * element, with "=" assigning and "+=" or "-=" adding or subtracting. The operator is first turned
 * into a multiplier of 0, 1 or -1 that is applied to the action value. Variable writes go through
 * App.CommService.SetVariableValueAsync, and increments read the current value in
 * GetAdjustedValue. Property writes go through the property controller's SetValueFromAction, and
 * increments are applied to the current int or double value.
 */
namespace AlveMex.App.Interactivity
{
    using System;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;
    using AlveMex.App.PropertyControllers;
    using AlveMex.Communication;
    using Xamarin.Forms;

    internal class DataAction : ActionBase
    {
        public IBinding Binding { get; set; }
        public PropertyValue Value { get; set; }
        public string Operator { get; set; }

        public DataAction(IBinding binding, PropertyValue value, string op)
        {
            this.Binding = binding;
            this.Value = value;
            this.Operator = op;
        }

        protected override async Task InvokeInternal(ElementController elementController, CancellationToken cancellationToken)
        {
            var contextController = elementController?.ContextController;

            // A null or empty operator means plain assignment. Any operator other than the three
            // handled here throws NotSupportedException before anything is written.
            var effectiveOperator = string.IsNullOrEmpty(this.Operator) ? "=" : this.Operator;

            int multiplier;

            switch(effectiveOperator)
            {
                case "=":
                    multiplier = 0;
                    break;
                case "+=":
                    multiplier = 1;
                    break;
                case "-=":
                    multiplier = -1;
                    break;
                default:
                    throw new NotSupportedException();
            }

            if (this.Binding is VariableBinding variableBinding)
            {
                // The name is mapped through the context controller when there is one, as
                // ConditionEvaluator and MultiBinding also do.
                var variableName = contextController != null ? contextController.GetVariableName(variableBinding.Variable) : variableBinding.Variable;

                if(effectiveOperator == "=")
                {
                    // Assignment sends the value as a string; a null Value sends null.
                    var actionValue = this.Value?.GetValueAsString(contextController);
                    await App.CommService.SetVariableValueAsync(variableName, actionValue, true);
                }
                else
                {
                    // Increments require Value. For example, "-=" with a value of 2 gives an
                    // increment of -2, which GetAdjustedValue adds to the current variable value.
                    var increment = this.Value.GetValueAsDouble(contextController) * multiplier;

                    await App.CommService.SetVariableValueAsync(variableName, this.GetAdjustedValue(variableName, increment),true);
                }
            }
            else if (this.Binding is PropertyBinding propertyBinding)
            {
                // The child is looked up by TargetName in the context controller and the property
                // by name. This branch dereferences elementController and its ContextController
                // directly, and a property the child lacks throws an exception naming it.
                if (elementController.ContextController.Children[propertyBinding.TargetName].Properties.TryGetValue(propertyBinding.Property, out var propertyController))
                {
                    var actionValue = this.Value?.GetValue(elementController.ContextController, propertyController);

                    if (effectiveOperator == "=")
                    {
                        propertyController.SetValueFromAction(actionValue);
                    }
                    else
                    {
                        // The increment follows the property's current value type. The action
                        // value is unboxed to that same type, so it must already be an int for an
                        // int property or a double for a double property, and any other current
                        // type throws. For example, current 10, action 3 and "-=" give 10 + 3 * -1
                        // = 7.
                        var initialValue = propertyController.GetValue();

                        if (initialValue is int)
                        {
                            int initialValueInt = (int)initialValue;
                            int actionValueInt = (int)actionValue * multiplier;
                            int newValue = initialValueInt + actionValueInt;

                            propertyController.SetValueFromAction(newValue);
                        }
                        else if (initialValue is double)
                        {
                            double initialValueDouble = (double)initialValue;
                            double actionValueDouble = (double)actionValue * multiplier;
                            double newValue = initialValueDouble + actionValueDouble;

                            propertyController.SetValueFromAction(newValue);
                        }
                        else
                        {
                            throw new Exception("Value type is not numeric");
                        }
                    }
                }
                else
                {
                    throw new Exception("Property '" + propertyBinding.Property + "' not found");
                }
            }
        }

        /// <summary>
        /// Reads the variable's current string, using the nested ValueVariable for an
        /// AttributeStateVariable, and returns it with increment added: "2.5" plus 1 gives "3.5". A
        /// zero increment returns the current value unchanged, even if it is null or not numeric.
        /// Otherwise a missing or unparsable value throws.
        /// </summary>
        private string GetAdjustedValue(string variable, double increment)
        {
            string value;

            var connectionValue = App.CommService.GetVariable(variable);

            if (connectionValue is AttributeStateVariable attributeState)
            {
                value = attributeState.ValueVariable?.VariableValue;
            }
            else
            {
                value = connectionValue?.VariableValue;
            }

            if (increment != 0)
            {
                double valueDouble;

                if (value != null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out valueDouble))
                {
                    var newValue = valueDouble + increment;

                    // Parsing and formatting use the invariant culture.
                    return newValue.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    string effectiveValue = value != null ? value : string.Empty;

                    throw new Exception("Can't increment the value '" + effectiveValue + "'");
                }
            }
            else
            {
                return value;
            }
        }
    }
}
