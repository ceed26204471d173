namespace AlveMex.App.Interactivity
{
    /// <summary>
    /// A value source of triggers, conditions and actions: a VariableBinding or a PropertyBinding.
    /// </summary>
    internal interface IBinding
    {
    }
}
