using System;

/// <summary>
/// Typed accessor over a smart-plug variable held by the base class.
/// </summary>
sealed class KasaVariableAccessor : VariableBase
{
    public KasaVariableAccessor(AlveMex.Data.KasaVariable a) : base(a)
    {

    }
    internal Ak GetCategory()
    {
        return GetVariable().Category;
    }

    internal string GetIdentifier()
    {
        return GetVariable().Identifier;
    }

    internal string GetAttribute()
    {
        return GetVariable().Attribute;
    }

    internal int GetChildIndex()
    {
        return GetVariable().ChildIndex;
    }

    /// <summary>
    /// The "as" cast gives null when the stored object is not a KasaVariable, and the getters above
    /// would then throw.
    /// </summary>
    public AlveMex.Data.KasaVariable GetVariable()
    {
        return wecAoNa() as AlveMex.Data.KasaVariable;
    }

}
