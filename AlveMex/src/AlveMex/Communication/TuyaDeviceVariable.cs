/*
 * Wraps a Tuya variable record held by the base class, reading its attribute, category and
 * identifier through GetVariable. It also keeps a last-updated time that lives only on this
 * object.
 */
using System;
using TuyaCategory = AlveMex.Data.TuyaCategory;

namespace AlveMex.Communication
{
internal sealed class TuyaDeviceVariable : BaseDeviceVariable
{
    /// <summary>
    /// Stays DateTime.MinValue until SetLastUpdated is called.
    /// </summary>
    private DateTime lastUpdated;

    public TuyaDeviceVariable(AlveMex.Data.TuyaVariable variable) : base(variable)
    {
    }

    internal string GetAttribute() => this.GetVariable().Attribute;
    internal TuyaCategory GetCategory() => this.GetVariable().Category;
    internal string GetIdentifier() => this.GetVariable().Identifier;
    internal DateTime GetLastUpdated() => this.lastUpdated;
    internal void SetLastUpdated(DateTime value) => this.lastUpdated = value;

    /// <summary>
    /// The as-cast gives null when the base data is not a TuyaVariable, and the three getters above
    /// then throw NullReferenceException.
    /// </summary>
    public AlveMex.Data.TuyaVariable GetVariable() => base.Data as AlveMex.Data.TuyaVariable;

    /// <summary>
    /// Scene variables report no status; every other category does, including unknown ones.
    /// </summary>
    public override bool providesStatus()
    {
        var category = this.GetCategory();
        if (category == TuyaCategory.scene)
        {
            return false;
        }

        return true;
    }
}
}
