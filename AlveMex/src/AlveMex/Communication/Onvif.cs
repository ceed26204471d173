/*
 * Runs an ONVIF camera as a device source. Connect logs in to the camera's service address.
 * FinishedLoadingAllVariables groups the source's variables into OnvifDevice entries keyed by
 * profile token. On its first pass after each connect, DoWork asks the camera for any missing
 * snapshot and stream URIs, writes rewritten addresses into the variables, and then waits 30
 * seconds. Connect stores the address and RTSP port it chose in fields that DoWork reads, so
 * Connect must run before DoWork does anything useful. GetAutoGenObjects turns the camera's media
 * profiles into device definitions.
 */
using AlveMex.Net.Http;
using AlveMex.Onvif;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using IPCameraAuthentication = AlveMex.Data.IPCameraAuthentication;

namespace AlveMex.Communication
{
    internal class Onvif : BaseDeviceSource, ICameraConnection
    {
        /// <summary>
        /// Reused credential object that Connect only rewrites when the configured username or
        /// password differs from what it holds.
        /// </summary>
        private readonly NetworkCredential _credential;
        /// <summary>
        /// Keyed by profile token; FinishedLoadingAllVariables rebuilds it, and DoWork fills in
        /// each entry's URIs.
        /// </summary>
        private readonly Dictionary<string, OnvifDevice> _devices;
        private readonly OnvifClient _onvifClient;

        public string Username => Data.Username;
        public string Password => Data.Password;
        public string InternalUrl => Data.InternalUrl;
        public string ExternalUrl => Data.ExternalUrl;
        public int ExternalRtspPort => Data.ExternalRtspPort;
        public string Urn => Data.Urn;
        public AlveMex.Data.Onvif Data => base.Data as AlveMex.Data.Onvif;
        protected override bool CanConnect => true;

        public Onvif(AlveMex.Data.Onvif data) : base(data, new OnvifVariableGenerator())
        {
            _devices = new Dictionary<string, OnvifDevice>();

            _onvifClient = new OnvifClient();

            _credential = new NetworkCredential();
        }

        public override bool CanMerge(BaseDeviceSource source)
        {
            var onvif = (Onvif)source;
            // Identity is the Urn when both sources have one, otherwise an equal internal address.
            // The cast throws if the source is not an ONVIF source.
            return !string.IsNullOrEmpty(Urn) && !string.IsNullOrEmpty(onvif.Urn) ? Urn == onvif.Urn : InternalUrl == onvif.InternalUrl;
        }

        internal override BaseDeviceVariable CreateVariable(AlveMex.Data.BaseDeviceVariable data) =>
            new OnvifVariable(data as AlveMex.Data.OnvifVariable);

        private CameraConnection _cameraConnection;
        /// <summary>
        /// Null when both username and password are empty, so login and streams run without
        /// credentials; otherwise the same object as _credential.
        /// </summary>
        private NetworkCredential _currentCredentials;
        private System.Uri _currentUri;
        /// <summary>
        /// -1 keeps whatever port the camera put in its stream URI; ExternalRtspPort is stored only
        /// after a connect through the external address.
        /// </summary>
        private int _currentRtspPort;
        /// <summary>
        /// Set by every Connect, so the next DoWork refreshes URIs and variables exactly once.
        /// </summary>
        private bool _loadVariables;

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            _loadVariables = true;
            _currentRtspPort = -1;

            // On the first call _credential holds empty strings, so with empty settings the branch
            // is skipped and _currentCredentials stays null. Any other change rebuilds both
            // fields.
            if (_credential.UserName != Username || _credential.Password != Password)
            {
                _credential.UserName = Username;
                _credential.Password = Password;
                _currentCredentials = !string.IsNullOrEmpty(Username) || !string.IsNullOrEmpty(Password)
                    ? _credential
                    : null;
            }

            // With both addresses set, the internal one is tried first if it is reachable, with a
            // 2.5 second limit. An unreachable address or any failure falls back to the external
            // address and its RTSP port.
            if (!string.IsNullOrEmpty(InternalUrl) && !string.IsNullOrEmpty(ExternalUrl))
            {
                // see if we can connect to the internal url first
                var tryExternal = false;
                if (Net.Connectivity.NetworkInformation.IsAccessible(new System.Uri(InternalUrl), false))
                {
                    using (System.Threading.CancellationTokenSource cts =
                        System.Threading.CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
                    {
                        // The linked source also cancels with the caller's token, and a timeout
                        // lands in the catch like any other login failure.
                        cts.CancelAfter(2500);
                        try
                        {
                            await ConnectOnvif(InternalUrl, cts.Token);
                        }
                        catch
                        {
                            tryExternal = true;
                        }
                    }
                }
                else
                {
                    tryExternal = true;
                }

                if (tryExternal)
                {
                    // A cancellation by the caller is also caught above, so it is rethrown here
                    // instead of being treated as an internal failure.
                    cancellationToken.ThrowIfCancellationRequested();
                    await ConnectOnvif(ExternalUrl, cancellationToken);
                    _currentRtspPort = ExternalRtspPort;
                }
            }
            else
            {
                // With only one address set, that one is used with no timeout and _currentRtspPort
                // stays -1; if both are empty, new Uri throws in ConnectOnvif.
                var url = !string.IsNullOrEmpty(InternalUrl) ? InternalUrl : ExternalUrl;

                await ConnectOnvif(url, cancellationToken);
            }
        }

        private async Task ConnectOnvif(string url, System.Threading.CancellationToken cancellationToken)
        {
            var uri = new System.Uri(url);
            await _onvifClient.Login(
                HttpClientManager.Get(false, true, uri.Scheme == "https", null, true),
                uri,
                _currentCredentials,
                cancellationToken);

            // Built with the same credentials and scheme as the login; GetStream uses it for URLs
            // that are not RTSP.
            _cameraConnection = CameraConnection.Get(IPCameraAuthentication.Auto, _currentCredentials, IPCameraCodec.JPEG, uri.Scheme);

            // Stored only after login succeeds, so DoWork rewrites URIs with the host that
            // actually answered.
            _currentUri = uri;
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            if (_loadVariables)
            {
                // This first loop pushes URIs already known from an earlier connect, so the
                // variables follow the new host and port before any request is made.
                foreach (OnvifDevice device in _devices.Values)
                {
                    device.UpdateVariables(_currentUri, _currentRtspPort);
                }

                foreach (OnvifDevice device in _devices.Values)
                {
                    // Each URI is requested once per device. If a request throws, _loadVariables
                    // stays true and a later DoWork call runs the whole pass again.
                    if (device.IsImageSnapshot && string.IsNullOrEmpty(device.SnapshotUri))
                    {
                        var uri = await _onvifClient.GetSnapshotUriAsync(device.ProfileToken, cancellationToken);
                        device.SnapshotUri = uri;
                        device.UpdateVariables(_currentUri, _currentRtspPort);
                    }

                    if (device.IsVideoStream && string.IsNullOrEmpty(device.StreamUri))
                    {
                        var transport = "RTP-Unicast";
                        var protocol = "RTSP";
                        var uri = await _onvifClient.GetStreamUriAsync(transport, protocol, device.ProfileToken, cancellationToken);
                        device.StreamUri = uri;
                        device.UpdateVariables(_currentUri, _currentRtspPort);
                    }
                }

                _loadVariables = false;
            }

            // Cancellation ends this wait with an exception instead of completing it.
            await Task.Delay(30000, cancellationToken);
        }

        public override void FinishedLoadingAllVariables()
        {
            base.FinishedLoadingAllVariables();

            // Rebuilt from scratch, which drops snapshot and stream URIs that were already fetched
            // for the old entries.
            _devices.Clear();

            // Variables without a profile token are skipped, and several variables can share one
            // device. An attribute other than Snapshot or Stream still adds the variable but does
            // not turn on either fetch.
            foreach (OnvifVariable variable in Variables)
            {
                if (string.IsNullOrEmpty(variable.ProfileToken))
                {
                    continue;
                }

                if (!_devices.TryGetValue(variable.ProfileToken, out OnvifDevice device))
                {
                    device = new OnvifDevice(variable.ProfileToken);
                    _devices.Add(device.ProfileToken, device);
                }

                switch (variable.Attribute)
                {
                    case "Snapshot":
                        device.IsImageSnapshot = true;
                        break;

                    case "Stream":
                        device.IsVideoStream = true;
                        break;
                }

                device.Variables.Add(variable);
            }
        }

        internal override async Task<IEnumerable<AlveMex.Data.Device>> GetAutoGenObjects(AlveMex.Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var autoGenGroups = new List<AlveMex.Data.Device>();
            // Every profile gives its token and name and is marked as a video stream. It is marked
            // as a snapshot source only if a snapshot URI request for it succeeds, and any error
            // from that request is ignored.
            var profiles = await _onvifClient.GetProfilesAsync(cancellationToken);
            foreach (var responseItem in profiles)
            {
                // produce one auto gen group 
                var profileToken = (string)responseItem.Attribute("token");
                var name = (string)responseItem.Element(OnvifClient.CommonNamespace + "Name");
                var camera = new AutoGen.Objects.DeviceBuilder(profileToken) {Name = name, IsVideoStream = true};

                try
                {
                    await _onvifClient.GetSnapshotUriAsync(profileToken, cancellationToken);
                    camera.IsImageSnapshot = true;
                }
                catch
                {
                }

                autoGenGroups.Add(camera.Build());
            }

            return autoGenGroups;
        }

        protected override Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task<CameraStream> GetPoster(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public StreamProperties GetStreamProperties(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            return new StreamProperties
            {
                Codec = source.ToLower().StartsWith("rt") ? StreamDecoder.Rtsp : StreamDecoder.Hls,
                RefreshRate = -1,
                Url = source,
                Credentials = _currentCredentials
            };
        }

        public async Task<CameraStream> GetStream(string url, CancellationToken cancellationToken)
        {
            // Only URLs that do not start with "rt" are fetched here, through the connection
            // created by the last successful login.
            if (url.ToLower().StartsWith("rt"))
            {
                throw new NotSupportedException();
            }

            return await _cameraConnection.GetStream(url, cancellationToken);
        }

        public Task TakeSnapshot(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }
    }
}
