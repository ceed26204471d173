/*
 * Evaluates conditions against either communication-service variables or element properties.
 * AreConditionsTrue walks the list and routes each condition by its binding type. Variable
 * bindings are resolved through the context controller's name mapping and App.CommService, and
 * property bindings through PropertyControllerBase.GetPropertyController. Comparison is either
 * exact or a regular-expression match on the string form. A condition whose variable or property
 * can't be read, or whose pattern is invalid, counts as false.
 */
namespace AlveMex.App.Interactivity
{
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    using AlveMex.App.PropertyControllers;
    using AlveMex.Communication;
    using Xamarin.Forms;

    internal static class ConditionEvaluator
    {
        public static bool AreConditionsTrue(ElementController elementController, IReadOnlyList<Condition> conditions)
        {
            bool result = true;

            // Once a condition fails, the remaining ones are skipped and the result stays false,
            // so [true, false, true] gives false after the second. A binding that is neither a
            // variable nor a property binding leaves the result unchanged.
            foreach (var condition in conditions)
            {
                if (result)
                {
                    if (condition.Binding is VariableBinding variable)
                    {
                        result = IsConditionTrue(elementController, variable.Variable, condition.Value, condition.IsRegularExpression);
                    }
                    else if (condition.Binding is PropertyBinding propertyBinding)
                    {
                        result = IsConditionTrue(elementController, propertyBinding, condition.Value, condition.IsRegularExpression);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A missing variable makes the condition false rather than being compared as empty text.
        /// </summary>
        private static bool IsConditionTrue(ElementController elementController, string conditionVariable, string conditionValue, bool isRegularExpression)
        {
            if (TryGetVariableValue(elementController, conditionVariable, out var variableValue))
            {
                return IsConditionTrue(variableValue, conditionValue, isRegularExpression);
            }
            else
            {
                return false;
            }
        }

        private static bool IsConditionTrue(ElementController elementController, PropertyBinding binding, string conditionValue, bool isRegularExpression)
        {
            return IsConditionTrue(elementController.ContextController, binding, conditionValue, isRegularExpression);
        }

        public static bool IsConditionTrue(string bindingValue, string conditionValue, bool isRegularExpression)
        {
            // Null on either side counts as empty, so a null variable value equals an empty
            // condition value, and an empty pattern matches any text.
            string effectiveBindingValue = bindingValue != null ? bindingValue : string.Empty;
            string effectiveConditionValue = conditionValue != null ? conditionValue : string.Empty;

            if (isRegularExpression)
            {
                try
                {
                    return Regex.IsMatch(effectiveBindingValue, effectiveConditionValue);
                }
                catch
                {
                    // Regex.IsMatch throws on an invalid pattern; that is reported with a toast
                    // and the condition is false.
                    AlveMex.App.App.Current.DisplayToast("Invalid regex");
                    return false;
                }
            }
            else
            {
                return effectiveBindingValue == effectiveConditionValue;
            }
        }

        /// <summary>
        /// Null-tolerant equality: two nulls are equal, and a single null is unequal unless the
        /// other value's Equals(null) returns true.
        /// </summary>
        public static bool AreEqual(object value1, object value2)
        {
            if (value1 != null)
            {
                return value1.Equals(value2);
            }

            return value2 == null || value2.Equals(value1);
        }

        public static bool IsConditionTrue(ContextControllerBase contextController, PropertyBinding binding, string conditionValue, bool isRegularExpression)
        {
            var propertyController = PropertyControllerBase.GetPropertyController(contextController, binding);

            if (propertyController != null && propertyController.CanGetValue)
            {
                // Exact comparison first converts the condition text with the controller's XAML
                // conversion, so a ScaledDoublePropertyController compares against the double
                // produced by XamlConverters.ConvertStringToDouble, not against the text.
                if (!isRegularExpression)
                {
                    return AreEqual(propertyController.GetValue(), propertyController.ConvertFromXamlString(conditionValue));
                }
                else
                {
                    // Regex mode matches against the value's ToString(); a null value becomes
                    // empty text in the string overload.
                    return IsConditionTrue(
                        propertyController.GetValue()?.ToString(),
                        conditionValue,
                        isRegularExpression);
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Applies the context controller's variable-name mapping when there is one, then reads
        /// from App.CommService, using the nested ValueVariable for an AttributeStateVariable. It
        /// returns true whenever the variable exists, even if its value is null.
        /// </summary>
        private static bool TryGetVariableValue(ElementController elementController, string variable, out string value)
        {
            var contextController = elementController?.ContextController;
            var variableName = contextController != null ? contextController.GetVariableName(variable) : variable;
            var connectionValue = App.CommService.GetVariable(variableName);

            if (connectionValue != null)
            {
                if (connectionValue is AttributeStateVariable attributeState)
                {
                    value = attributeState.ValueVariable?.VariableValue;
                }
                else
                {
                    value = connectionValue?.VariableValue;
                }

                return true;
            }

            value = null;

            return false;
        }
    }
}
