using System;
using AlveMex.Data;

namespace AlveMex.Communication
{
/// <summary>
/// Typed accessor over a smart-plug variable held by the base class.
/// </summary>
sealed class KasaVariable : BaseDeviceVariable
{
    public KasaVariable(AlveMex.Data.KasaVariable data) : base(data)
    {

    }
    internal AlveMex.Data.KasaCategory GetCategory()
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
    /// on_off reports "1" for on.
    /// </summary>
    internal bool IsOn()
    {
        return VariableValue == "1";
    }

    /// <summary>
    /// The "as" cast gives null when the stored object is not a KasaVariable, and the getters above
    /// would then throw.
    /// </summary>
    public AlveMex.Data.KasaVariable GetVariable()
    {
        return Data as AlveMex.Data.KasaVariable;
    }

}
}
