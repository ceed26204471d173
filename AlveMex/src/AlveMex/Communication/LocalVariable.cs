/*
 * Holds a value kept only in memory. The constructor seeds it from DefaultArray when that is set,
 * otherwise from DefaultValue, and view values are stored unchanged with an already completed
 * task.
 */
using AlveMex.Data;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    internal class LocalVariable : IInternalVariable
    {
        public new AlveMex.Data.LocalVariable Data => base.Data as AlveMex.Data.LocalVariable;
        public LocalVariable(AlveMex.Data.LocalVariable variableData) : base(variableData)
        {
            if (this.Data.DefaultArray != null)
            {
                this.SetVariable(this.Data.DefaultArray);
            }
            else
            {
                this.SetVariable(this.Data.DefaultValue);
            }
        }

        public override Task SetVariableFromView(string value)
        {
            this.SetVariable(value);
			return Task.FromResult(0);
        }
    }
}
