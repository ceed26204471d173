using AlveMex.Data;

namespace AlveMex.Communication
{
    /// <summary>
    /// Editor for a variable entry of a source; IsNewVariable is true when the source does not yet
    /// list this variable.
    /// </summary>
    class DefaultVariableEditor : DefaultEditor
    {
        override public string Title => "Variable";
        public bool IsNewVariable { get; }
        public DefaultVariableEditor(BaseDeviceSource source, AlveMex.Data.BaseDeviceVariable variableData) : base(variableData)
        {
            this.IsNewVariable = !source.Data.Variables.Contains(variableData);
        }
    }
}
