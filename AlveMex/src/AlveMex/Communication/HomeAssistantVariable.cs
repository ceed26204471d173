namespace AlveMex.Communication
{
internal sealed class HomeAssistantVariable : BaseDeviceVariable
{
    public HomeAssistantVariable(AlveMex.Data.HomeAssistantVariable homeAssistantVariable) : base(homeAssistantVariable)
    {
    }
    public string EntityId
    {
        get { return Variable().EntityId; }
    }
    public string RemoteDevice
    {
        get { return Variable().RemoteDevice; }
    }
    public string Attribute
    {
        get { return Variable().Attribute; }
    }
    public AlveMex.Data.HomeAssistantVariable Variable()
    {
        // Is null when the queue item is not a HomeAssistantVariable, and the accessors above then
        // throw.
        return Data as AlveMex.Data.HomeAssistantVariable;
    }
    public override bool providesStatus()
    {
        return true;
    }
}
}
