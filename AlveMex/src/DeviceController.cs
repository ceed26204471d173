/*
 * Wraps a SwitchPowerClient for one device: opening points it at a location and subscribes, client
 * state changes are pushed to bindings of kind TCP_Send, and only TCP_Send actions are applied, as
 * target updates.
 */
using AlveMex.Net;
using AlveMex.Net.Upnp.Data;

using System.Threading;
using System.Threading.Tasks;
using System;


#nullable enable
sealed internal class DeviceController : DeviceBase2
{
    private SwitchPowerClient client;

    public DeviceController(HostContext context, Device device) : base(context, device)
    {
        // The client must be assigned before the handler is attached below, because GetClient
        // reads this field.
        SetClient(new SwitchPowerClient(device));

        GetClient().AddStateChangedHandler(new EventHandler(OnClientStateChanged));

    }

    #nullable enable
    private SwitchPowerClient GetClient()
    {
        return client;
    }

    private void SetClient(SwitchPowerClient value)
    {
        client = value;
    }
    public override async Task OpenAsync(Uri location, CancellationToken token)
    {
        // The base URI is set first so the subscription goes to the new location.
        GetClient().UpdateBaseUri(location);

        await GetClient().SubscribeAsync(token);
    }

    public override async Task RefreshAsync(CancellationToken token)
    {
        await GetClient().recAoNb(token);
    }

    private void OnClientStateChanged(object sender, EventArgs e)
    {
        NotifySubscribers();
    }

    public override async Task ApplyAsync(ActionKind kind, string? value, CancellationToken token)
    {
        // Any other kind throws NotSupportedException; a null value is passed through unchanged.
        if (kind == ActionKind.TCP_Send)
            await GetClient().SetTargetAsync(value, token);
        else
            throw new NotSupportedException();
    }

    public void NotifySubscribers()
    {
        // Bindings whose ghw() is not TCP_Send are skipped.
        foreach (IPropertyBinding x in geh())
        {
            if (x.ghw() == ActionKind.TCP_Send)
                x.d(GetClient().GetCancellationToken());
        }
    }
}
