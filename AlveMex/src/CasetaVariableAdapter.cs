/*
 * Exposes a CasetaVariable's category, identifier, command and parameter through the variable held
 * by VariableBase, and counts it as a level when its parameter is "Level".
 */
using AlveMex.Data;

internal sealed class CasetaVariableAdapter : VariableBase
{
    public CasetaVariableAdapter(CasetaVariable i) : base(i)
    {
    }

    public string GetCategory()
    {
        return GetVariable().Category;
    }

    public int GetIdentifier()
    {
        return GetVariable().Identifier;
    }

    public string GetCommand()
    {
        return GetVariable().Command;
    }

    public string GetParameter()
    {
        return GetVariable().Parameter;
    }

    public CasetaVariable GetVariable()
    {
        // If the stored variable is not a CasetaVariable, this returns null and every getter above
        // throws NullReferenceException.
        return base.wecAoNa() as CasetaVariable;
    }

    public override bool IsLevel()
    {
        // Ordinal, case-sensitive match, so "level" is not a level.
        return GetParameter() == "Level";
    }
}
