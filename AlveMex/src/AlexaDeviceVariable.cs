/*
 * Exposes a device, its id, and the base variable cast as an AlexaVariable; it always reports
 * having no value.
 */
using AlveMex.Data;

internal sealed class AlexaDeviceVariable : VariableBase
{
    private readonly Device device;

    public string GetDeviceId()
    {
        return GetDevice()?.Id;
    }

    public Device GetDevice()
    {
        return device;
    }

    public AlexaVariable GetAlexaVariable()
    {
        return base.GetVariable() as AlexaVariable;
    }

    public override bool HasValue()
    {
        return false;
    }
}
