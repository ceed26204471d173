/*
 * Gives typed access to the fields of the Lutron telnet variable held by the base class, and
 * reports query support from that variable's Query flag.
 */
using AlveMex.Data;

internal sealed class LutronTelnetVariableAccessor : VariableBase
{
    public LutronTelnetVariableAccessor(LutronTelnetVariable variable) : base(variable)
    {
    }

    internal string GetCommand()
    {
        return GetLutronVariable().Command;
    }

    internal string GetIntegrationId()
    {
        return GetLutronVariable().IntegrationID;
    }

    internal string GetComponentNumber()
    {
        return GetLutronVariable().ComponentNumber;
    }

    internal string GetActionNumber()
    {
        return GetLutronVariable().ActionNumber;
    }

    internal bool GetQuery()
    {
        return GetLutronVariable().Query;
    }

    public LutronTelnetVariable GetLutronVariable()
    {
        // Casts whatever the base returns, so an object of any other type there would throw
        // InvalidCastException.
        return (LutronTelnetVariable)base.GetDeviceVariable();
    }

    /// <summary>
    /// Query support is whatever the variable's Query field holds.
    /// </summary>
    public override bool IsQueryEnabled()
    {
        return GetQuery();
    }
}
