using Harmony;

/// <summary>
/// Event payload that carries the hub found by discovery.
/// </summary>
internal sealed class HubEventArgs : global::System.EventArgs
{
    private readonly HubInfo hub;

    public HubEventArgs(HubInfo hub)
    {
        this.hub = hub;
    }

    public HubInfo GetHub()
    {
        return hub;
    }
}
