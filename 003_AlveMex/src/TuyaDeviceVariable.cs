using System;

/// <summary>
/// Wraps a Tuya variable definition and tracks when it was last updated.
/// </summary>
internal sealed class TuyaDeviceVariable : VariableBase
{
    private DateTime lastUpdated;

    public TuyaDeviceVariable(AlveMex.Data.TuyaVariable variable) : base(variable)
    {
    }

    internal string GetAttribute() => this.GetVariable().Attribute;
    internal TuyaCategory GetCategory() => this.GetVariable().Category;
    internal string GetIdentifier() => this.GetVariable().Identifier;
    internal DateTime GetLastUpdated() => this.lastUpdated;
    internal void SetLastUpdated(DateTime value) => this.lastUpdated = value;

    public AlveMex.Data.TuyaVariable GetVariable() => base.wecAoNa() as AlveMex.Data.TuyaVariable;

    /// <summary>
    /// ThingStatus variables are reported invalid; every other category counts as valid, including
    /// unknown ones.
    /// </summary>
    public override bool IsValid()
    {
        var category = this.GetCategory();
        if (category == TuyaCategory.ThingStatus)
        {
            return false;
        }

        return true;
    }
}
