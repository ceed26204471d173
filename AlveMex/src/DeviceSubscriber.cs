/*
 * Ties a device to two service clients, one for switch power and one for media control, and
 * forwards their state changes to this device's property bindings. The constructor creates both
 * clients and attaches a handler to each. Each handler pushes the matching client's value to the
 * bindings of the matching action kind. The Uri overload of SubscribeAsync sets a base URI and
 * subscribes both clients. The overload with only a token renews both clients. The action-kind
 * overload sends a value to one client.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.XPath;

sealed class DeviceSubscriber : DeviceBase2
{
    private SwitchPowerClient _switchPower;
    private MediaControlClient _mediaControl;

    public DeviceSubscriber(HostContext context, AlveMex.Net.Upnp.Data.Device device) : base(context, device)
    {
        // Both clients are built from the same device, and each gets its handler here, before any
        // subscription call.
        SetSwitchPower(new SwitchPowerClient(device));
        GetSwitchPower().AddStateChangedHandler(new EventHandler(ControlStateChanged));
        SetMediaControl(new MediaControlClient(device));
        GetMediaControl().AddStateChangedHandler(new EventHandler(MediaStateChanged));
    }

    private SwitchPowerClient GetSwitchPower()
    {
        return _switchPower;
    }

    private void SetSwitchPower(SwitchPowerClient value)
    {
        _switchPower = value;
    }

    private MediaControlClient GetMediaControl()
    {
        return _mediaControl;
    }

    private void SetMediaControl(MediaControlClient value)
    {
        _mediaControl = value;
    }

    private void MediaStateChanged(object sender, EventArgs e)
    {
        PushMediaUpdates();
    }

    private void ControlStateChanged(object sender, EventArgs e)
    {
        PushControlUpdates();
    }

    public override async Task SubscribeAsync(Uri uri, CancellationToken token)
    {
        // Each client gets the base URI before its own subscribe call. Switch power is fully
        // subscribed before media control starts, so an exception or cancellation there leaves
        // media control unsubscribed.
        GetSwitchPower().UpdateBaseUri(uri);
        await GetSwitchPower().SubscribeAsync(token);
        GetMediaControl().UpdateBaseUri(uri);
        await GetMediaControl().SubscribeAsync(token);
    }

    public override async Task SubscribeAsync(CancellationToken token)
    {
        // Renews both clients in sequence, switch power first, without supplying a new base URI.
        await GetSwitchPower().RenewAsync(token);
        await GetMediaControl().RenewAsync(token);
    }

    public override async Task SubscribeAsync(ActionKind kind, string value, CancellationToken token)
    {
        switch (kind)
        {
            case ActionKind.Media:
                await GetMediaControl().SetTargetAsync(value, token);
                break;
            case ActionKind.Control:
                await GetSwitchPower().SetTargetAsync(value, token);
                break;
            default:
                // Any kind other than Media or Control is rejected rather than ignored.
                throw new NotSupportedException();
        }
    }

    public void PushMediaUpdates()
    {
        // Only bindings whose action kind is Media are updated. Each of them receives the same
        // value from the media client.
        foreach (IPropertyBinding binding in GetBindings())
        {
            if (binding.GetActionKind() == ActionKind.Media)
            {
                binding.SetValue(GetMediaControl().GetCancellationToken());
            }
        }
    }

    public void PushControlUpdates()
    {
        // Mirrors PushMediaUpdates, but for Control bindings and the switch power client.
        foreach (IPropertyBinding binding in GetBindings())
        {
            if (binding.GetActionKind() == ActionKind.Control)
            {
                binding.SetValue(GetSwitchPower().GetCancellationToken());
            }
        }
    }
}
