using Harmony;

namespace AlveMex.Communication
{
/// <summary>
/// Event payload that carries the hub found by discovery.
/// </summary>
internal sealed class HubFoundEventArgs : global::System.EventArgs
{
    private readonly HubInfo hub;

    public HubFoundEventArgs(HubInfo hub)
    {
        this.hub = hub;
    }

    public HubInfo HubInfo => hub;
}
}
