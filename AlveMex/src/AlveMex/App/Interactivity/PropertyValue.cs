/*
 * Wraps a raw setter or trigger value, either a literal string or a binding, and resolves it on
 * demand in one of three forms. Each getter switches on the stored object's type: strings are
 * parsed or passed through, variable bindings look up a device variable, and property or multi
 * bindings read their own source. Any other type throws NotSupportedException.
 */
using System;
using AlveMex.App.PropertyControllers;
using AlveMex.Communication;

namespace AlveMex.App.Interactivity
{
    internal class PropertyValue
    {
        #region Properties

        internal object Value { get; }

        #endregion

        #region Constructors

        public PropertyValue(object value)
        {
            Value = value;
        }

        #endregion

        #region Instance methods

        /// <summary>
        /// Strings and variables are converted by the destination controller so the result matches
        /// the target property's type, while property and multi bindings are returned as they come.
        /// </summary>
        public object GetValue(ContextControllerBase contextController, PropertyControllerBase destination)
        {
            object value = Value;
            if (value == null)
                return null;

            switch (value)
            {
                case string xamlValue:
                    return destination.ConvertFromXamlString(xamlValue);
                case VariableBinding variableValue:
                    BaseDeviceVariable variable = variableValue.GetVariable(contextController, destination.ForceValueVariable);
                    return destination.ConvertFromVariable(variable);
                case MultiBinding multiBinding:
                    return multiBinding.GetValue(contextController);
                case PropertyBinding propertyBinding:
                    return propertyBinding.GetValue(contextController);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Unlike the other getters there is no null shortcut, so a null Value ends in
        /// NotSupportedException; variable lookups here always force the value variable.
        /// </summary>
        public double GetValueAsDouble(ContextControllerBase contextController)
        {
            object value = Value;
            switch (value)
            {
                case string xamlValue:
                    return XamlConverters.ConvertStringToDouble(xamlValue);
                case VariableBinding variableValue:
                    return (double)variableValue.GetVariable(contextController, true)?.GetTypedValue(false);
                case PropertyBinding propertyBinding:
                    return Convert.ToDouble(propertyBinding.GetValue(contextController));
            }

            throw new NotSupportedException();
        }

        /// <summary>
        /// Variable bindings yield the variable's raw VariableValue text and property bindings
        /// their ToString result, with null when the variable or property value is missing.
        /// </summary>
        public string GetValueAsString(ContextControllerBase contextController)
        {
            object value = Value;
            if (value == null)
                return null;

            switch (value)
            {
                case string xamlValue:
                    return xamlValue;
                case VariableBinding variableValue:
                    return variableValue.GetVariable(contextController, true)?.VariableValue;
                case MultiBinding multiBinding:
                    return multiBinding.GetValue(contextController);
                case PropertyBinding propertyBinding:
                    return propertyBinding.GetValue(contextController)?.ToString();
            }

            throw new NotSupportedException();
        }

        #endregion
    }
}
