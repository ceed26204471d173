/*
 * Connects the app to one UPnP media device through two service wrappers: a transport/source
 * service and a rendering-control service. The constructor wires change handlers on both services,
 * and those handlers copy fresh service values into whichever properties the base class exposes.
 * LoadAsync must run before the device is ready, because it sets each service's base URI and
 * subscribes to its events; StopAsync unsubscribes. Writes come in through SetPropertyAsync, which
 * sends each property id to the matching service call. Playback sets the item's URI and metadata
 * as the source, then starts playback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Net.Upnp.Data;
using AlveMex.Upnp;

internal sealed class MediaServerClient
     : DeviceBase2, IMediaServer
{
    /// <summary>
    /// Holds source and transport state, and receives most commands, including play, pause,
    /// seek-like steps and source changes.
    /// </summary>
    private readonly AvTransportService _sourceService;
    private readonly RenderingControlService _renderingControlService;
    private readonly string _friendlyName;

    public MediaServerClient(HostContext sender, Device device, string friendlyName)
        : base(sender, device)
    {
        _friendlyName = friendlyName;

        _sourceService = new AvTransportService(device);
        // Two separate handlers are attached: state changes refresh container and index values,
        // while property changes refresh the larger set of source and transport values.
        _sourceService.AddStateChangedHandler(__SourceServiceStateChanged);
        _sourceService.AddPropertyChangedHandler(__SourceServicePropertyChanged);

        _renderingControlService = new RenderingControlService(device);
        _renderingControlService.AddStateChangedHandler(__RenderingControlServiceStateChanged);
    }

    public string ServerName => _friendlyName;

    /// <summary>
    /// Raised only after both services have finished subscribing in LoadAsync.
    /// </summary>
    public event EventHandler Loaded;

    public bool IsReady
    {
        get
        {
            // Ready only when both services report a running event loop; a null service counts as
            // not running, so the result is false.
            if (_sourceService?.GetEventLoopRunning() ?? false)
            {
                return _renderingControlService?.GetEventLoopRunning() ?? false;
            }

            return false;
        }
    }

    private void __SourceServicePropertyChanged(object sender, EventArgs e)
    {
        // Every exposed property is checked, but only the ids listed below are overwritten; any
        // other property keeps its current value.
        foreach (var property in GetProperties())
        {
            switch (property.Id)
            {
                case ActionKind.SourceXml:
                    property.Value = _sourceService.GetSourceXml();
                    break;

                case ActionKind.SourceCount:
                    property.Value = _sourceService.GetSourceCount();
                    break;

                case ActionKind.Source:
                    // Lowercased so source names compare without regard to case; a null source
                    // stays null because of the null-conditional call.
                    property.Value = _sourceService.GetSource()?.ToLower();
                    break;

                case ActionKind.SourceType:
                    property.Value = _sourceService.GetSourceType();
                    break;

                case ActionKind.Standby:
                    // Non-string values are turned into strings, since property values here are
                    // stored as text.
                    property.Value = _sourceService.GetStandby().ToString();
                    break;

                case ActionKind.VolumeMax:
                    property.Value = _sourceService.GetVolumeMax().ToString();
                    break;

                case ActionKind.TransportState:
                    property.Value = _sourceService.GetTransportState();
                    break;

                case ActionKind.Repeat:
                    property.Value = _sourceService.GetRepeat();
                    break;

                case ActionKind.ProtocolInfo:
                    property.Value = _sourceService.GetProtocolInfo();
                    break;

                case ActionKind.Metadata:
                    property.Value = _sourceService.GetMetadata();
                    break;

                case ActionKind.Uri:
                    property.Value = _sourceService.GetUri();
                    break;

                case ActionKind.Random:
                    property.Value = _sourceService.GetRandom();
                    break;

                case ActionKind.CanDelete:
                    property.Value = _sourceService.GetCanDelete();
                    break;

                case ActionKind.CanPause:
                    property.Value = _sourceService.GetCanPause();
                    break;
            }
        }
    }

    private void __SourceServiceStateChanged(object sender, EventArgs e)
    {
        foreach (var property in GetProperties())
        {
            switch (property.Id)
            {
                case ActionKind.Container:
                    property.Value = _sourceService.GetContainer();
                    break;

                case ActionKind.CountedWhenPaused:
                    property.Value = _sourceService.GetCountedWhenPaused();
                    break;

                case ActionKind.CurrentAlbumArtUri:
                    property.Value = _sourceService.GetCurrentAlbumArtUri();
                    break;

                case ActionKind.Index:
                    property.Value = _sourceService.GetIndex();
                    break;
            }
        }
    }

    private void __RenderingControlServiceStateChanged(object sender, EventArgs e)
    {
        foreach (var property in GetProperties())
        {
            switch (property.Id)
            {
                case ActionKind.Mute:
                    property.Value = _renderingControlService.GetCancellationToken();
                    break;

                case ActionKind.IsMuted:
                    property.Value = _renderingControlService.GetCancellationToken() == "1" ? "true" : "false";
                    break;

                case ActionKind.Volume:
                    property.Value = _renderingControlService.GetDeviceUdn();
                    break;
            }
        }
    }

    /// <summary>
    /// The base URI must be set before subscribing, because subscription depends on it; the source
    /// service is set up first and the rendering service second.
    /// </summary>
    public async override Task LoadAsync(Uri baseUri, CancellationToken cancellationToken)
    {
        _sourceService.UpdateBaseUri(baseUri);
        await _sourceService.SubscribeAsync(cancellationToken);

        _renderingControlService.UpdateBaseUri(baseUri);
        await _renderingControlService.SubscribeAsync(cancellationToken);

        // If either subscription throws or is cancelled, the exception propagates and Loaded is
        // not raised.
        Loaded?.Invoke(this, EventArgs.Empty);
    }

    public async override Task StopAsync(CancellationToken cancellationToken)
    {
        // Unsubscribes in the same order as LoadAsync; if the first call throws, the rendering
        // service stays subscribed.
        await _sourceService.UnsubscribeAsync(cancellationToken);
        await _renderingControlService.UnsubscribeAsync(cancellationToken);
    }

    /// <summary>
    /// Command ids such as Stop, Pause, Play, Next, Previous and Rewind ignore value; the others
    /// pass it on as text.
    /// </summary>
    public async override Task SetPropertyAsync(ActionKind id, string value, CancellationToken cancellationToken)
    {
        switch (id)
        {
            case ActionKind.CanPause:
                await _sourceService.SetCanPauseAsync(value, cancellationToken);
                break;

            case ActionKind.Mute:
                await _renderingControlService.SetMuteAsync(value, cancellationToken);
                break;

            case ActionKind.IsMuted:
                // Turns the boolean text into the service's flag form: exactly "true" becomes "1",
                // and anything else, including "True" or null, becomes "0".
                await _renderingControlService.SetMuteAsync(value == "true" ? "1" : "0", cancellationToken);
                break;

            case ActionKind.Stop:
                await _sourceService.StopAsync(cancellationToken);
                break;

            case ActionKind.Pause:
                await _sourceService.PauseAsync(cancellationToken);
                break;

            case ActionKind.Play:
                await _sourceService.PlayAsync(cancellationToken);
                break;

            case ActionKind.SourceCount:
                await _sourceService.SetSourceCountAsync(value, cancellationToken);
                break;

            case ActionKind.Next:
                await _sourceService.NextAsync(cancellationToken);
                break;

            case ActionKind.Previous:
                await _sourceService.PreviousAsync(cancellationToken);
                break;

            case ActionKind.CurrentAlbumArtUri:
                await _sourceService.SetCurrentAlbumArtUriAsync(value, cancellationToken);
                break;

            case ActionKind.Index:
                await _sourceService.SetIndexAsync(value, cancellationToken);
                break;

            case ActionKind.Repeat:
                await _sourceService.SetRepeatAsync(value, cancellationToken);
                break;

            case ActionKind.ProtocolInfo:
                await _sourceService.SetProtocolInfoAsync(value, cancellationToken);
                break;

            case ActionKind.Rewind:
                await _sourceService.RewindAsync(cancellationToken);
                break;

            case ActionKind.Volume:
                await _renderingControlService.SetVolumeAsync(value, cancellationToken);
                break;

            default:
                // Any id not listed above, for example SourceXml or TransportState, cannot be
                // written and throws.
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Builds its list from servers found on the network, not from this device's own content, and
    /// adds each one as a container entry with a server icon.
    /// </summary>
    public async Task<MediaBrowserItemCollection> BrowseAsync(CancellationToken cancellationToken)
    {
        var collection = MediaBrowserItemCollection.Create();

        foreach (var entry in await UpnpBrowser.FindServersAsync(cancellationToken))
        {
            collection.Items.Add(new MediaObject
            {
                Title = entry.Name,
                Server = entry.ServerName,
                MediaType = MediaType.Container,
                FontIcon = FontSymbol.Server,
                IconUri = entry.IconUri
            });
        }

        return collection;
    }

    public string GetPlayLabel(IActionContext context, string itemId)
    {
        // Gives the same label for every context and item id.
        return "PlayNow";
    }

    public ItemSelection ApplyOptions(ItemSelection template)
    {
        // Passes the selection back unchanged, so no options are applied.
        return template;
    }

    public async Task PlayItemAsync(string name, IActionContext context, IMediaObject dynamicQueue, IMediaObject playItem, int duration)
    {
        ValidateMediaObject(playItem);

        // Uses the token from Sender rather than taking one from the caller.
        await PlayAsync(context, playItem, Sender.GetCancellationToken());
    }

    void ValidateMediaObject(IMediaObject mediaObject)
    {
        // A null or empty resource URI cannot be played, so it fails here before any service call
        // is made.
        if (string.IsNullOrEmpty(mediaObject.ResourceUri))
        {
            throw new Exception("Invalid URI");
        }
    }

    async Task PlayAsync(IActionContext context, IMediaObject playItem, CancellationToken cancellationToken)
    {
        ValidateMediaObject(playItem);

        var uri = playItem.ResourceUri;

        // Metadata is resolved only when the context also implements IUriResolver; otherwise an
        // empty string is sent along with the URI.
        var resolver = context as IUriResolver;
        var metadata = resolver != null
            ? await resolver.ResolveMetadataAsync(playItem, cancellationToken)
            : string.Empty;

        // The cast requires playItem to be an UpnpMediaObject, so any other IMediaObject throws
        // InvalidCastException before the source is set.
        await _sourceService.SetSource(uri, metadata, ((UpnpMediaObject)playItem).AlbumArtUri, cancellationToken);

        // Playback starts only after the new source has been set, so the device plays the item
        // just chosen.
        await _sourceService.PlayAsync(cancellationToken);
    }
}
