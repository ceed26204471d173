/*
 * Builds one display string from several variables with a composite format string. GetValue
 * resolves each VariableBinding name through the context controller and fetches the variables from
 * App.CommService, and GetMultiBindingValue puts variable i into format slot i. A slot written
 * with a format specifier, such as {0:F2}, gets the variable's typed value so the specifier
 * applies. Every other slot gets the raw string value.
 */
namespace AlveMex.App.Interactivity
{
    using System.Collections.Generic;

    internal class MultiBinding
    {
        internal string StringFormat { get; }
        internal List<VariableBinding> Bindings { get; }

        public MultiBinding(List<VariableBinding> bindings, string stringFormat)
        {
            this.Bindings = bindings;
            this.StringFormat = stringFormat;
        }

        public string GetValue(ContextControllerBase contextController)
        {
            int bindingCount = this.Bindings?.Count ?? 0;

            var variables = new Communication.BaseDeviceVariable[bindingCount];

            for (int i = 0; i < bindingCount; i++)
            {
                var binding = this.Bindings[i];
                var variableName = contextController != null ? contextController.GetVariableName(binding.Variable) : binding.Variable;

                variables[i] = App.CommService.GetVariable(variableName);
            }

            string v = this.GetMultiBindingValue(variables);

            return v;
        }

        public string GetMultiBindingValue(Communication.BaseDeviceVariable[] variables)
        {
            string value = null;

            string effectiveFormat = this.StringFormat;

            if (!string.IsNullOrEmpty(effectiveFormat))
            {
                // With no StringFormat the result is null. The array is sized from Bindings, so
                // variables needs one entry per binding, as GetValue builds it.
                object[] values = new object[this.Bindings.Count];

                for (int i = 0; i < values.Length; i++)
                {
                    var variable = variables[i];

                    if (variable != null)
                    {
                        // For i = 1 this searches for "{1:", so "{1:0.0}" selects the typed value
                        // while "{1}" uses the string value.
                        string fullConversionFormat = string.Format("{{{0}:", i);

                        if (effectiveFormat.IndexOf(fullConversionFormat) != -1)
                        {
                            values[i] = variable.GetTypedValue(false);
                        }
                        else
                        {
                            values[i] = variable.VariableValue;
                        }
                    }
                    else
                    {
                        // A missing variable formats as empty text, because string.Format writes
                        // null arguments as empty strings.
                        values[i] = null;
                    }
                }

                try
                {
                    value = string.Format(effectiveFormat, values);
                }
                catch
                {
                    // A malformed format, or a slot index beyond the number of bindings, makes
                    // string.Format throw, and that becomes the text "Invalid Format".
                    value = "Invalid Format";
                }
            }

            return value;
        }
    }
}
