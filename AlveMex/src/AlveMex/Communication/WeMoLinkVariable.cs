using AlveMex.Data;

namespace AlveMex.Communication
{
/// <summary>
/// Exposes the category, identifier and attribute of a linked smart-plug variable model.
/// </summary>
sealed class WeMoLinkVariable : BaseDeviceVariable
{
    public WeMoLinkVariable(AlveMex.Data.WeMoLinkVariable model) : base(model) { }

    public AlveMex.Data.WeMoLinkCategory GetCategory()
    {
        return this.GetVariable().Category;
    }

    public string GetIdentifier()
    {
        return this.GetVariable().Identifier;
    }

    public AlveMex.Data.WeMoLinkAttribute GetAttribute()
    {
        return this.GetVariable().Attribute;
    }

    public AlveMex.Data.WeMoLinkVariable GetVariable()
    {
        // Returns null if the model is not a WeMoLinkVariable, so each getter above would then
        // throw.
        return base.Data as AlveMex.Data.WeMoLinkVariable;
    }
}
}
