internal sealed class HomeAssistantVariableItem : VariableBase
{
    public HomeAssistantVariableItem(AlveMex.Data.HomeAssistantVariable homeAssistantVariable) : base(homeAssistantVariable)
    {
    }
    public string EntityId()
    {
        return Variable().EntityId;
    }
    public string RemoteDevice()
    {
        return Variable().RemoteDevice;
    }
    public string Attribute()
    {
        return Variable().Attribute;
    }
    public AlveMex.Data.HomeAssistantVariable Variable()
    {
        // Is null when the queue item is not a HomeAssistantVariable, and the accessors above then
        // throw.
        return QueueItem() as AlveMex.Data.HomeAssistantVariable;
    }
    public override bool IsValueBacked()
    {
        return true;
    }
}
