/// <summary>
/// Wraps an Insteon variable record taken from wecAoNa in the base class and exposes its category,
/// identifier and attribute. IsValid accepts it only when the category is not Unknown and the
/// attribute is non-empty. If the stored object is not an InsteonVariable, GetVariable returns null
/// and these getters throw.
/// </summary>
internal sealed class InsteonDeviceVariable : VariableBase
{
    public InsteonDeviceVariable(AlveMex.Data.InsteonVariable variable) : base(variable)
    {
    }

    public InsteonCategory GetCategory() => this.GetVariable().Category;
    public string GetIdentifier() => this.GetVariable().Identifier;
    public string GetAttribute() => this.GetVariable().Attribute;

    public AlveMex.Data.InsteonVariable GetVariable() => base.wecAoNa() as AlveMex.Data.InsteonVariable;

    public override bool IsValid()
    {
        if (this.GetCategory() != InsteonCategory.Unknown && !string.IsNullOrEmpty(this.GetAttribute()))
        {
            return true;
        }

        return false;
    }
}
