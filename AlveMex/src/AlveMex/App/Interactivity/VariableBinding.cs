/*
 * Binds to a device variable by name and resolves it through App.CommService.
 */
using AlveMex.Communication;

namespace AlveMex.App.Interactivity
{
    internal class VariableBinding : IBinding
    {
        #region Properties

        internal string Variable { get; }

        #endregion

        #region Constructors

        public VariableBinding(string variable)
        {
            Variable = variable;
        }

        #endregion

        #region Class methods

        public BaseDeviceVariable GetVariable(ContextControllerBase contextController, bool forceValueVariable)
        {
            // With a context controller the stored name is first mapped through GetVariableName;
            // without one the name is used as written.
            string variableName = contextController == null ? Variable : contextController.GetVariableName(Variable);
            BaseDeviceVariable variable = App.CommService.GetVariable(variableName);
            // Attribute state variables are swapped for their ValueVariable only when the caller
            // forces it.
            if (variable is AttributeStateVariable attributeStateVariable && forceValueVariable)
                variable = attributeStateVariable.ValueVariable;

            return variable;
        }

        #endregion
    }
}
