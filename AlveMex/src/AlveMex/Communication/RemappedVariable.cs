/*
 * Derives its value from another variable through a lookup table, following changes to that input
 * and translating view values back into input values. The change subscription taken in the
 * constructor is removed in Dispose.
 */
using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    internal class RemappedVariable : IInternalVariable
    {
        public new AlveMex.Data.RemappedVariable Data => base.Data as AlveMex.Data.RemappedVariable;
        public String InputVariable { get; }
        public RemappedVariable(AlveMex.Data.RemappedVariable variableData) : base(variableData)
        {
            this.InputVariable = variableData.InputVariable.Name;
            // Shows "Unknown" until the first lookup below sets a value.
            this.SetVariable("Unknown");
            this.UpdateVariableValue();
            DeviceService.Current?.AddVariableChanged(this.InputVariable, OnInputVariableChanged);
        }

        public override IEnumerable<BaseDeviceVariable> GetChildVariables()
        {
            yield return this.Service.GetVariable(this.InputVariable);
        }

        public override void Dispose()
        {
            base.Dispose();
            DeviceService.Current?.RemoveVariableChanged(this.InputVariable, OnInputVariableChanged);
        }

        void OnInputVariableChanged(Object sender, VariableChangedArgs e)
        {
            this.UpdateVariableValue();
        }
        

        public override async Task SetVariableFromView(String value)
        {
            // Reverse lookup: the first mapping whose Output matches and whose IgnoreCommand is
            // false. When none matches, null is passed on as the input value.
            String varValue = this.Data.Mappings.Where(x => x.Output == value && !(x.IgnoreCommand)).FirstOrDefault()?.Input;
            await this.Service.SetVariableValueAsync(this.InputVariable, varValue);
        }

        void UpdateVariableValue()
        {
            String inputValue = DeviceService.Current.GetVariableValue(this.InputVariable);
            
            // The first mapping whose Input equals the current value wins. For example, with
            // mappings 1→On and 0→Off, input "2" shows DefaultValue, while a null input shows
            // "Unknown".
            String varInput = this.Data.Mappings.Where(x => x.Input == inputValue).FirstOrDefault()?.Output;
            if (varInput == null) {
                if (inputValue != null) {
                    varInput = this.Data.DefaultValue;
                } else {
                    varInput = "Unknown";
                }
            }
            this.SetVariable(varInput);
        }

    }
}
