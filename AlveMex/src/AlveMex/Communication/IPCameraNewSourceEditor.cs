/*
 * Drives the form for adding an IP camera and turns the user's choice into a validated camera
 * record. The constructor lists discovered ONVIF devices plus the "From URL" and "From IP Address"
 * modes, and preselects a discovered device that is not already configured. SaveTask branches on
 * that choice. An IP address first tries the standard ONVIF endpoint, then scans default stream
 * URLs, asking the user whether to go on after timeouts. A typed URL is validated over HTTP
 * (basic, then digest) or RTSP, and any other choice is treated as an ONVIF device URL. Success
 * fills fields on the record and returns true; failure throws a message meant for the user.
 * IsVisible, GetLabel and GetItemsSource shape the form for the chosen mode.
 */
using AlveMex.Data;
using AlveMex.Net.Connectivity;
using Onvif.Models;
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Onvif;
using AlveMex.Net.Http;
using RtspClientSharp.Codecs.Video;
using RtspClientSharp;

namespace AlveMex.Communication
{
    internal class IPCameraNewSourceEditor : DefaultEditor
    {
        /// <summary>
        /// Choices for the Device property, built once in the constructor; values are ONVIF URLs or
        /// the two mode names.
        /// </summary>
        CollectionForEditor _connectorCollection = new CollectionForEditor();

        /// <summary>
        /// Cast of the edited object; it throws if the editor was given anything other than an IP
        /// camera record.
        /// </summary>
        internal AlveMex.Data.IPCamera _sourceData => (AlveMex.Data.IPCamera)EditObject;

        public override string Title => "IP Camera";

        public IPCameraNewSourceEditor(AlveMex.Data.IPCamera camera, DiscoveryDevice[] onvifDevices) : base(camera)
        {
            // URNs of ONVIF sources already configured, so discovered devices that are already
            // added are not preselected.
            string[] onvifActiveURis = (from h in AlveMex.Data.Devices.Current.Sources.OfType<AlveMex.Data.Onvif>() select h.Urn).ToArray();
            camera.Device = "From URL";

            foreach (var device in onvifDevices)
            {
                // Each unconfigured device overwrites the choice, so the last one in the array
                // wins; if all are configured, "From URL" stays selected.
                if (!onvifActiveURis.Contains(device.Urn))
                    camera.Device = device.Url;

                // The item value is the device URL and the label is "name (address)"; configured
                // devices are still listed.
                _connectorCollection.Add(new CollectionForEditorItem(device.Url, device.Name + " (" + device.Address + ")"));
            }

            _connectorCollection.Add(new CollectionForEditorItem("From URL", "From URL"));
            _connectorCollection.Add(new CollectionForEditorItem("From IP Address", "From IP Address"));
        }


        public override async Task<bool> Save(CancellationToken cancellationToken)
        {
            // Runs the whole validation on the thread pool.
            return await Task.Run(async () => await SaveTask(cancellationToken));
        }

        private string GetDisplayName()
        {
            return "Cam (" + _sourceData.HostName + ")";
        }

        public async Task<bool> SaveTask(CancellationToken cancellationToken)
        {
            // Null only when both fields are empty; otherwise one credential carries whatever was
            // entered.
            var credentials = (string.IsNullOrEmpty(_sourceData.Username) && string.IsNullOrEmpty(_sourceData.Password)) ? null : new NetworkCredential { UserName = _sourceData.Username, Password = _sourceData.Password };

            if (_sourceData.Device == "From IP Address")
            {
                // IP address is required
                if (string.IsNullOrEmpty(_sourceData.HostName))
                    throw new Exception("IP Address cannot be empty.");

                // first try onvif url (which should be known to the user)
                var onvifClient = new OnvifClient();
                var onvifUrl = string.Format("http://{0}:{1}/onvif/device_service", _sourceData.HostName, _sourceData.Port);
                try
                {
                    await ValidateOnvif(onvifClient, onvifUrl, credentials, cancellationToken);
                    // A working ONVIF endpoint ends the save here without any URL scanning.
                    _sourceData.OnvifUrl = onvifUrl;
                    return true;
                }
                catch
                {
                    // When the client reports IsValid the failure is raised to the user; otherwise
                    // the code falls back to scanning unless cancelled.
                    if (onvifClient.IsValid)
                        throw;

                    // if that doesn't work, try to find a URL
                    cancellationToken.ThrowIfCancellationRequested();
                }

                IPCameraUrlResult foundUrl = null;
                bool scanComplete = false;
                // The basic-auth flag follows the chosen Authentication setting.
                var scanner = new IPCameraUrlScanner(false, _sourceData.Authentication == IPCameraAuthentication.Basic, credentials, false);
                var urls = IPCameraUrls.DefaultUrls;

                try
                {
                    // Scanning covers the host, port and channel against the default candidate URL
                    // list.
                    await scanner.Start(_sourceData.HostName, _sourceData.Port, _sourceData.Channel, urls, true, cancellationToken);

                    do
                    {
                        try
                        {
                            // A TimeoutException leaves scanComplete false, which leads to the
                            // prompt below; any other exception leaves the loop.
                            foundUrl = await scanner.Scan(cancellationToken);
                            scanComplete = true;
                        }
                        catch (TimeoutException) { }

                        // ask the user if they would like to keep scanning
                        if (!scanComplete && (await DeviceService.Current.DisplayAlert(null, $"We have scanned {scanner.ScanIndex + 1} of {urls.Length} possible URLs & haven't found one that works for your camera.  Would you like to continue scanning?", "Yes", "No") ?? false))
                            continue;

                        break;

                    } while (true);
                }
                catch (Exception e)
                {
                    // User cancelled or UnauthorizedAccessException - just raise to the UI
                    if (e is TaskCanceledException || e is UnauthorizedAccessException)
                        throw;

                    cancellationToken.ThrowIfCancellationRequested();
                }

                // A found URL is saved; if nothing was found, the message depends on whether the
                // scanner ever connected.
                if (foundUrl != null)
                {
                    // save the results
                    if (foundUrl.UseBasicAuth)
                        _sourceData.Authentication = AlveMex.Data.IPCameraAuthentication.Basic;
                    // Stored as a path without a leading slash, which IPCamera.GetVideoUrl joins
                    // to the host.
                    _sourceData.VideoURI = foundUrl.Url;
                    _sourceData.DisplayName = GetDisplayName();
                }
                else if (!scanner.IsConnected)
                {
                    throw new Exception($"Failed to connect to {_sourceData.HostName} port {_sourceData.Port}.");
                }
                else
                {
                    throw new Exception($"Failed to find stream URL. Use the 'URL Search - Manual' option if you would like to manually enter it.");
                }

                return true;
            }

            if (_sourceData.Device == "From URL")
            {
                // URL is required
                if (string.IsNullOrEmpty(_sourceData.VideoURI))
                    throw new Exception("URL cannot be empty.");

                // parse URL
                var uri = new Uri(_sourceData.VideoURI);
                _sourceData.Protocol = uri.Scheme.ToUpper();
                _sourceData.HostName = uri.Host;

                if (uri.IsDefaultPort)
                {
                    switch (_sourceData.Protocol)
                    {
                        case "HTTP":
                            _sourceData.Port = 80;
                            break;
                        case "HTTPS":
                            _sourceData.Port = 443;
                            break;
                        case "RTSP":
                            _sourceData.Port = 554;
                            break;
                        default:
                            _sourceData.Port = 80;
                            break;
                    }
                }
                else
                {
                    _sourceData.Port = uri.Port;
                }

                // Credentials embedded in the URL replace those typed into the form and are
                // written back to the record.
                if (!string.IsNullOrEmpty(uri.UserInfo))
                {
                    credentials = uri.GetCredentials();
                    _sourceData.Username = credentials.UserName;
                    _sourceData.Password = credentials.Password;
                }

                // Matches both "HTTP" and "HTTPS".
                if (_sourceData.Protocol.StartsWith("HTTP"))
                {
                    // try to validate url
                    var uriBuilder = new UriBuilder(uri)
                    {
                        UserName = null,
                        Password = null
                    };

                    IPCameraUrlResult foundUrl = null;
                    Exception unauthorizedAccessException = null;
                    // First attempt uses basic authentication.
                    var scanner = new IPCameraUrlScanner(_sourceData.Protocol == "HTTPS", true, credentials, true);
                    try
                    {
                        // Basic Auth
                        foundUrl = await scanner.TestUrl(uriBuilder.Uri, cancellationToken);
                    }
                    catch (Exception e)
                    {
                        // Kept so an authorization failure can be reported if the digest attempt
                        // also fails; cancellation is rethrown at once.
                        unauthorizedAccessException = e;
                        cancellationToken.ThrowIfCancellationRequested();
                    }

                    if (foundUrl == null)
                    {
                        // Second attempt without basic authentication; its errors are ignored
                        // unless the save was cancelled.
                        scanner = new IPCameraUrlScanner(_sourceData.Protocol == "HTTPS", false, credentials, true);
                        try
                        {
                            // Digest Auth
                            foundUrl = await scanner.TestUrl(uriBuilder.Uri, cancellationToken);
                        }
                        catch
                        {
                            // User cancelled
                            cancellationToken.ThrowIfCancellationRequested();
                        }
                    }

                    if (foundUrl != null)
                    {
                        // save the results
                        _sourceData.Authentication = foundUrl.UseBasicAuth ? AlveMex.Data.IPCameraAuthentication.Basic : AlveMex.Data.IPCameraAuthentication.Auto;
                        _sourceData.VideoURI = uri.PathAndQuery?.TrimStart('/');
                        _sourceData.DisplayName = GetDisplayName();
                    }
                    else if (unauthorizedAccessException is UnauthorizedAccessException)
                    {
                        // The first attempt's authorization error wins over the generic messages
                        // below.
                        throw unauthorizedAccessException;
                    }
                    else if (!scanner.IsConnected)
                    {
                        throw new Exception($"Failed to connect to {_sourceData.HostName} port {_sourceData.Port}.");
                    }
                    else
                    {
                        throw new Exception($"Failed to validate URL. You need to provide a valid JPEG, MJPEG, or H264 URL. Use the 'URL Search - Find' option if you would like us to try & find it.");
                    }

                    return true;
                }
                else if (_sourceData.Protocol.StartsWith("RTSP"))
                {
                    // Throws unless the stream offers an H264 or MJPEG video track; only then are
                    // the fields saved.
                    await ValidateRTSP(uri, credentials, cancellationToken);
                    _sourceData.Authentication = AlveMex.Data.IPCameraAuthentication.Auto;
                    _sourceData.VideoURI = uri.PathAndQuery?.TrimStart('/');
                    _sourceData.DisplayName = GetDisplayName();
                    return true;
                }
                else
                {
                    throw new NotSupportedException("Protocol is not supported");
                }

            }

            // Any other Device value is the URL of a discovered ONVIF device; it must log in and
            // return profiles before it is stored.
            await ValidateOnvif(new OnvifClient(), _sourceData.Device, credentials, cancellationToken);
            _sourceData.OnvifUrl = _sourceData.Device;

            return true;
        }

        private async Task ValidateOnvif(OnvifClient onvifClient, string url, NetworkCredential credentials, CancellationToken cancellationToken)
        {
            var uri = new Uri(url);
            // HTTPS handling is chosen from the URL scheme; login must come before fetching
            // profiles.
            await onvifClient.Login(HttpClientManager.Get(false, true, uri.Scheme == "https"), uri, credentials, cancellationToken);
            await onvifClient.GetProfilesAsync(cancellationToken);
        }

        private async Task ValidateRTSP(Uri uri, NetworkCredential credential, CancellationToken cancellationToken)
        {
            // remove username and password from host name
            Uri source = new UriBuilder(uri)
            {
                UserName = null,
                Password = null
            }.Uri;

            // Credentials are passed only when some were entered or found in the URL.
            var connectionParameters = (credential == null) ? new ConnectionParameters(source) : new ConnectionParameters(source, credential);
            // Only the video track is needed for validation.
            connectionParameters.RequiredTracks = RequiredTracks.Video;

            using (var rtspClient = new RtspClient(connectionParameters))
            {
                await rtspClient.ConnectAsync(cancellationToken);

                // Codec of the first video track, or null when there is none, which also fails the
                // check below.
                var track = rtspClient.Tracks.Where(x => x.Codec is VideoCodecInfo).FirstOrDefault()?.Codec;

                if (!(track is H264CodecInfo) && !(track is MJPEGCodecInfo))
                    throw new Exception("Video codec not found");
            }
        }

        public override bool IsVisible(string propertyName, bool visible)
        {
            switch (propertyName)
            {
                case nameof(AlveMex.Data.IPCamera.Authentication):
                    // Authentication is offered only on iOS and only in IP address mode.
                    return (DeviceService.Current.Platform == MobileOS.iOS && _sourceData.Device == "From IP Address");
                case nameof(AlveMex.Data.IPCamera.Channel):
                case nameof(AlveMex.Data.IPCamera.HostName):
                case nameof(AlveMex.Data.IPCamera.Port):
                    // Channel, host and port belong only to IP address mode.
                    return (_sourceData.Device == "From IP Address");
                case nameof(AlveMex.Data.IPCamera.VideoURI):
                    // The URL field belongs only to URL mode.
                    return (_sourceData.Device == "From URL");
                case nameof(AlveMex.Data.IPCamera.Device):
                    return true;
                case nameof(AlveMex.Data.IPCamera.Protocol):
                case nameof(AlveMex.Data.IPCamera.OnvifUrl):
                case nameof(AlveMex.Data.IPCamera.Codec):
                case nameof(AlveMex.Data.IPCamera.RefreshRate):
                case nameof(AlveMex.Data.IPCamera.DisplayName):
                case nameof(AlveMex.Data.IPCamera.Variables):
                    // These fields are filled by SaveTask and never edited here.
                    return false;
            }

            // Properties not listed keep the visibility they were given.
            return visible;
        }

        public override string GetLabel(string propertyName, string defaultLabel)
        {
            switch (propertyName)
            {
                case nameof(AlveMex.Data.IPCamera.HostName):
                    return "IP Address";
                case nameof(AlveMex.Data.IPCamera.Port):
                    return "HTTP Port";
                case nameof(AlveMex.Data.IPCamera.VideoURI):
                    return "URL";
            }

            return defaultLabel;
        }

        public override CollectionForEditor GetItemsSource(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(AlveMex.Data.IPCamera.Device):
                    return _connectorCollection;
            }

            // Only Device has a list of choices.
            return null;
        }
    }
}
