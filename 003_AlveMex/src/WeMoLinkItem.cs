using AlveMex.Data;

/// <summary>
/// Exposes the category, identifier and attribute of a linked smart-plug variable model.
/// </summary>
sealed class WeMoLinkItem : VariableBase
{
    public WeMoLinkItem(WeMoLinkVariable model) : base(model) { }

    public WeMoLinkCategory GetCategory()
    {
        return this.GetVariable().Category;
    }

    public string GetIdentifier()
    {
        return this.GetVariable().Identifier;
    }

    public WeMoLinkAttribute GetAttribute()
    {
        return this.GetVariable().Attribute;
    }

    public WeMoLinkVariable GetVariable()
    {
        // Returns null if the model is not a WeMoLinkVariable, so each getter above would then
        // throw.
        return base.GetModel() as WeMoLinkVariable;
    }
}
