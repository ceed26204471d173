/*
 * Edits an IPCamera and, on save, works out how to reach its video stream, writing the results
 * back onto the camera. The constructor builds the Device choice list from the supplied ONVIF
 * sources plus two fixed manual modes. Save runs FindStreamAsync, which branches on that choice.
 * "From IP Address" tries the ONVIF device service, then scans known URL paths. "From URL" parses
 * the URL and validates it over HTTP(S) or RTSP. Any other value is used as an ONVIF address.
 * IsVisible, GetLabel and GetItemsSource shape the form from the same Device value.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using RtspClientSharp;
using RtspClientSharp.Codecs;
using RtspClientSharp.Codecs.Video;

sealed class IPCameraEditor : DefaultEditor
{
    private CollectionForEditor _DeviceItemsSource = new CollectionForEditor();
    public IPCameraEditor(IPCamera cam, ContentSource[] includeOnvif) : base(cam)
    {
        // These are the URNs of ONVIF sources already registered, used to decide which offered
        // source to preselect.
        string[] knownOnvifUrls = Devices.Current.Sources.OfType<Onvif>().Select(o => o.Urn).ToArray();
        cam.Device = "From URL";
        foreach (ContentSource onvif in includeOnvif)
        {
            // Only a source whose footer is not registered is preselected; if several qualify the
            // last one wins, and if none do the default "From URL" stays.
            if (!knownOnvifUrls.Contains(onvif.GetFooter())) cam.Device = onvif.GetDescription();
            _DeviceItemsSource.Add(new CollectionForEditorItem(onvif.GetDescription(), $"{onvif.GetSubtitle()} ({onvif.GetIcon()})"));
        }
        // The two fixed entries use the exact strings FindStreamAsync and IsVisible compare Device
        // against, so their values must not change independently.
        _DeviceItemsSource.Add(new CollectionForEditorItem("From URL", "From URL"));
        _DeviceItemsSource.Add(new CollectionForEditorItem("From IP Address", "From IP Address"));
    }
    internal IPCamera GetCamera() => (IPCamera)EditObject;
    public override string Title => "IP Camera";
    public override async Task<bool> Save(CancellationToken cancel)
    {
        // The whole probe runs on the thread pool, so the network calls and the dialog waits in
        // FindStreamAsync do not hold the caller's context.
        return await Task.Run(async () => await FindStreamAsync(cancel));
    }

    string GetCameraName()
    {
        return "Cam (" + GetCamera().HostName + ")";
    }

    public async Task<bool> FindStreamAsync(CancellationToken cancel)
    {
        // The credential is null only when both fields are empty; if only one is set, a credential
        // is still built with the other value as it is.
        NetworkCredential credential = string.IsNullOrEmpty(GetCamera().Username) && string.IsNullOrEmpty(GetCamera().Password) ? null : new NetworkCredential
        {
            UserName = GetCamera().Username,
            Password = GetCamera().Password
        };
        if (GetCamera().Device == "From IP Address")
        {
            if (string.IsNullOrEmpty(GetCamera().HostName))
            {
                throw new Exception("IP Address cannot be empty.");
            }
            OnvifDeviceClient onvifClient = new OnvifDeviceClient();
            try
            {
                string url = string.Format("http://{0}:{1}/onvif/device_service", GetCamera().HostName, GetCamera().Port);
                await GetRtspUrl(onvifClient, url, credential, cancel);
                // OnvifUrl is recorded only after both the connect and the resolution query
                // succeeded.
                GetCamera().OnvifUrl = url;
                return true;
            }
            catch
            {
                // A failure is swallowed only if the client never connected. A device that
                // answered ONVIF but then failed rethrows, so path scanning runs only when no
                // ONVIF service responded.
                if (onvifClient.IsConnected())
                {
                    throw;
                }
            }
            cancel.ThrowIfCancellationRequested();

            DeviceEndpoint defaultData = null;
            bool defaultDataFromOnvif = false;

            CustomDataCollection dataCollection = new CustomDataCollection(
                false,
                GetCamera().Authentication == IPCameraAuthentication.Basic,
                credential, false);
            NamedPage[] datas = CameraUrlPaths.GetAll();

            try
            {
                // This first call starts the scan over every candidate path for this host, port
                // and channel.
                await dataCollection.GetData(GetCamera().HostName, GetCamera().Port, GetCamera().Channel, datas, true, cancel);
                while (!defaultDataFromOnvif)
                {
                    try
                    {
                        // Each later call waits for the next working endpoint; a TimeoutException
                        // means this round found nothing and the user is asked whether to go on.
                        defaultData = await dataCollection.GetData(cancel);
                        defaultDataFromOnvif = true;
                    }
                    catch (TimeoutException)
                    {
                    }
                    // The +1 turns GetCurrent into a count for display. For example, GetCurrent 9
                    // with 50 paths shows "10 of 50". When an endpoint was found, cont is null and
                    // the loop breaks.
                    bool? cont = !defaultDataFromOnvif ? await DeviceHub.GetInstance().RequestDialog(null,
                        $"We have scanned {dataCollection.GetCurrent() + 1} of {datas.Length} possible URLs & haven't found one that works for your camera.  Would you like to continue scanning?",
                        "Yes", "No") : null;
                    if (cont == true)
                    {
                        continue;
                    }
                    // A "No" or any non-true dialog result ends the scan with defaultData still
                    // null.
                    break;
                }
            }
            catch (Exception exc)
            {
                // Cancellation and authorization failures propagate. Other scan errors fall
                // through to the connection check below, unless the token was cancelled.
                if (exc is TaskCanceledException || exc is UnauthorizedAccessException)
                {
                    throw;
                }
                cancel.ThrowIfCancellationRequested();
            }
            if (defaultData != null)
            {
                // An endpoint that reports itself enabled switches the camera to Basic
                // authentication.
                if (defaultData.IsEnabled())
                {
                    GetCamera().Authentication = IPCameraAuthentication.Basic;
                }
                GetCamera().VideoURI = defaultData.Path();
                GetCamera().DisplayName = GetCameraName();
                return true;
            }
            // This separates a host that never answered from one that answered but had no working
            // path.
            if (!dataCollection.HasConnected())
            {
                throw new Exception(string.Format("Failed to connect to {0} port {1}.", GetCamera().HostName, GetCamera().Port));
            }
            else
            {
                throw new Exception("Failed to find stream URL. Use the 'URL Search - Manual' option if you would like to manually enter it.");
            }
        }
        else if (GetCamera().Device == "From URL")
        {
            if (string.IsNullOrEmpty(GetCamera().VideoURI))
            {
                throw new Exception("URL cannot be empty.");
            }
            // A relative or malformed URL throws here, before any camera field is changed.
            Uri videoUri = new Uri(GetCamera().VideoURI, UriKind.Absolute);
            GetCamera().Protocol = videoUri.Scheme.ToUpper();
            GetCamera().HostName = videoUri.Host;
            if (videoUri.IsDefaultPort)
            {
                GetCamera().Port = GetCamera().Protocol == "HTTP" ? 80 : GetCamera().Protocol == "HTTPS" ? 443 : GetCamera().Protocol == "RTSP" ? 554 : 80;
            }
            else
            {
                GetCamera().Port = videoUri.Port;
            }

            // Credentials embedded in the URL replace the Username and Password fields and the
            // credential used for the checks below.
            if (!String.IsNullOrEmpty(videoUri.UserInfo))
            {
                credential = UrlUtilities.GetCredentials(videoUri);
                GetCamera().Username = credential.UserName;
                GetCamera().Password = credential.Password;
            }

            // StartsWith means HTTPS also takes this branch.
            if (GetCamera().Protocol.StartsWith("HTTP"))
            {
                // Create a new Uri object and clear the user name and password just
                // in case this is redirected we don't forward the credentials.
                UriBuilder uriBuilder = new UriBuilder(videoUri);
                uriBuilder.UserName = null;
                uriBuilder.Password = null;

                DeviceEndpoint data = null;
                Exception exc = null;

                // The first attempt passes true as the second flag; if it yields nothing, a second
                // collection retries with false. Only the first attempt's exception is kept in
                // exc.
                CustomDataCollection dataCollection = new CustomDataCollection(
                    GetCamera().Protocol == "HTTPS",
                    true,
                    credential, true);
                try
                {
                    data = await dataCollection.GetData(uriBuilder.Uri, cancel);
                }
                catch (Exception excp)
                {
                    exc = excp;
                    cancel.ThrowIfCancellationRequested();
                }

                if (data == null)
                {
                    dataCollection = new CustomDataCollection(
                    GetCamera().Protocol == "HTTPS",
                    false,
                    credential, true);
                    try
                    {
                        data = await dataCollection.GetData(uriBuilder.Uri, cancel);
                    }
                    catch
                    {
                        cancel.ThrowIfCancellationRequested();
                    }
                }

                if (data != null)
                {
                    GetCamera().Authentication = data.IsEnabled() ? IPCameraAuthentication.Basic : IPCameraAuthentication.Auto;
                    GetCamera().VideoURI = videoUri.PathAndQuery?.TrimStart('/');
                    GetCamera().DisplayName = GetCameraName();
                    return true;
                }

                // An authorization failure from the first attempt is reported as it is, ahead of
                // the connection message.
                if (exc is UnauthorizedAccessException)
                {
                    throw exc;
                }
                else if (!dataCollection.HasConnected())
                {
                    throw new Exception(string.Format("Failed to connect to {0} port {1}.", GetCamera().HostName, GetCamera().Port));
                }
                else
                {
                    throw new Exception("Failed to validate URL. You need to provide a valid JPEG, MJPEG, or H264 URL. Use the 'URL Search - Find' option if you would like us to try & find it.");
                }
            }
            else if (GetCamera().Protocol.StartsWith("RTSP"))
            {
                // TestForRtspStreams throws on any failure, so the camera is updated only after an
                // accepted video track was seen.
                await TestForRtspStreams(videoUri, credential, cancel);
                GetCamera().Authentication = IPCameraAuthentication.Auto;
                GetCamera().VideoURI = videoUri.PathAndQuery?.TrimStart('/');
                GetCamera().DisplayName = GetCameraName();
                return true;
            }
            // Any scheme other than HTTP(S) or RTSP, such as ftp, ends here.
            throw new NotSupportedException("Protocol is not supported");
        }
        else
        {
            // Any other Device value came from an ONVIF source entry and is treated as that
            // device's service address.
            await GetRtspUrl(new OnvifDeviceClient(), GetCamera().Device, credential, cancel);
            GetCamera().OnvifUrl = GetCamera().Device;
            return true;
        }
    }

    /// <summary>
    /// Success means the device accepted the connection and answered a resolutions query; any
    /// failure reaches the caller as an exception.
    /// </summary>
    private async Task GetRtspUrl(OnvifDeviceClient onvif, string xaddrs, NetworkCredential credential, CancellationToken cancel)
    {
        Uri uri = new Uri(xaddrs);
        await onvif.Connect(HttpClientFactory.Create(false, true, uri.Scheme == "https", null, true), uri, credential, cancel);
        await onvif.GetResolutions(cancel);
    }
    
    private async Task TestForRtspStreams(Uri uri, NetworkCredential credential, CancellationToken cancel)
    {
        // User info is stripped from the URL because the credential is passed separately through
        // ConnectionParameters.
        Uri url = new UriBuilder(uri){ UserName = null, Password = null}.Uri;
        ConnectionParameters connectionParameters = credential == null ? new ConnectionParameters(url) : new ConnectionParameters(url, credential);
        connectionParameters.RequiredTracks = RequiredTracks.Video;
        using (RtspClient rtspClient = new RtspClient(connectionParameters))
        {
            await rtspClient.ConnectAsync(cancel);
            // Only the first video track is checked; with no video track the codec is null and the
            // check below throws.
            CodecInfo codecInfo = rtspClient.Tracks.Where(c => c.Codec is VideoCodecInfo).FirstOrDefault()?.Codec;
            if (!(codecInfo is H264CodecInfo) && !(codecInfo is MJPEGCodecInfo))
            {
                throw new Exception("Video codec not found");
            }
        }
    }
    /// <summary>
    /// Visibility is keyed by property name, so the form follows the current Device choice. Names
    /// not listed keep the visibility passed in.
    /// </summary>
    public override bool IsVisible(string name, bool visible)
    {
        switch(name)
        {
            // Authentication is shown only on iOS and only in IP-address mode.
            case nameof(IPCamera.Authentication): return DeviceHub.GetInstance().GetPlatform() == MobileOS.iOS && GetCamera().Device == "From IP Address";
            case nameof(IPCamera.Channel):
            case nameof(IPCamera.HostName):
            case nameof(IPCamera.Port): return GetCamera().Device == "From IP Address";
            case nameof(IPCamera.VideoURI): return GetCamera().Device == "From URL";
            case nameof(IPCamera.Device): return true;
            case nameof(IPCamera.Protocol):
            case nameof(IPCamera.Codec):
            case nameof(IPCamera.RefreshRate):
            case nameof(IPCamera.Variables):
            case nameof(IPCamera.DisplayName):
            // These fields are filled in by FindStreamAsync or are not used by this editor, so
            // they are always hidden.
            case nameof(IPCamera.OnvifUrl): return false;
        }
        return visible;
    }
    public override string GetLabel(string name, string defaultText)
    {
        switch (name)
        {
            case nameof(IPCamera.HostName): return "IP Address";
            // In IP-address mode this port is also used in the ONVIF device service URL.
            case nameof(IPCamera.Port): return "HTTP Port";
            case nameof(IPCamera.VideoURI): return "URL";
        }
        return defaultText;
    }
    public override CollectionForEditor GetItemsSource(string name)
    {
        // Only Device gets a choice list; every other field gets null.
        return name == nameof(IPCamera.Device) ? _DeviceItemsSource : null;
    }
}
