/*
 * Linearly maps another variable's numeric value from the input range onto the output range, and
 * maps view values back the other way. It follows the input through a change subscription that
 * Dispose removes.
 */
using AlveMex.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    internal class ScaledVariable : IInternalVariable
    {
        public new AlveMex.Data.ScaledVariable Data => base.Data as AlveMex.Data.ScaledVariable;
        public String InputVariable { get; }
        public ScaledVariable(AlveMex.Data.ScaledVariable variableData) : base(variableData)
        {
            this.InputVariable = variableData.InputVariable.Name;
            // No value is set here; one appears on the first change of the input.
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
            double.TryParse(e.Value, out Double iValue);
            // Example: input 0..100 onto output 0..10 with OutputDecimalPlaces 1 turns "50" into
            // "5.0". Input text that does not parse counts as 0.
            Double num = (((iValue) - this.Data.InputLow) / (this.Data.InputHigh - this.Data.InputLow)) * (this.Data.OutputHigh - this.Data.OutputLow) + this.Data.OutputLow;
            String str = num.ToString(string.Format("F{0}", this.Data.OutputDecimalPlaces));
            this.SetVariable(str);
        }

        public override async Task SetVariableFromView(String value)
        {
            // View text that does not parse is ignored and nothing is written.
            if (!double.TryParse(value, out Double oValue))
                return;
            // Inverse of the forward mapping, rounded to InputDecimalPlaces. With the ranges
            // above, "2.5" becomes 25 before it is written to the input variable.
            Double num = Math.Round(((oValue - this.Data.OutputLow) / (this.Data.OutputHigh - this.Data.OutputLow)) * (this.Data.InputHigh - this.Data.InputLow) + this.Data.InputLow, this.Data.InputDecimalPlaces);
            await this.Service.SetVariableValueAsync(this.InputVariable, num.ToString());
        }
    }
}
