/*
 * Wraps an IP camera data record as a device source: it exposes the record's settings, builds one
 * stream URL from protocol, host, port and path, and gives that URL to every variable on each
 * connect. Connect rebuilds the shared credential and the camera connection only when
 * authentication, username, password or protocol have changed. GetStream depends on that
 * connection, so Connect has to run first. GetStreamProperties and GetStream choose their handling
 * from whether the URL starts with "rt". OnStop clears the variables again.
 */
using AlveMex.AutoGen.Objects;
using AlveMex.Data;
using AlveMex.Net;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    internal class IPCamera : BaseDeviceSource, ICameraConnection
    {
        /// <summary>
        /// Replaced in Connect only when the settings tag changes; it stays null until Connect has
        /// run, and GetStream calls through it.
        /// </summary>
        private CameraConnection _cameraConnection;
        /// <summary>
        /// One credential object, created once and overwritten in place whenever the settings
        /// change.
        /// </summary>
        private readonly NetworkCredential _credential;
        /// <summary>
        /// Either _credential or null; GetStreamProperties passes it on, so streams get no
        /// credentials when both username and password are empty.
        /// </summary>
        private NetworkCredential _currentCredentials;
        /// <summary>
        /// Last seen concatenation of authentication, username, password and protocol; Connect
        /// compares it to skip rebuilding the connection when nothing changed.
        /// </summary>
        private string _currentTag;

        #region Properties

        public string Username => Data.Username;

        public string Password => Data.Password;

        public string HostName => Data.HostName;

        public int Port => Data.Port;

        public string VideoURI => Data.VideoURI;

        public IPCameraAuthentication Authentication => (IPCameraAuthentication)Data.Authentication;

        public string Protocol => Data.Protocol;

        public new Data.IPCamera Data => base.Data as Data.IPCamera;

        #endregion Properties

        /// <summary>
        /// Connection is attempted only when the host name is reachable on the network.
        /// </summary>
        protected override bool CanConnect => Net.Connectivity.NetworkInformation.IsAccessible(HostName, false);

        public IPCamera(Data.IPCamera data) : base(data, new IPCameraVariableGenerator())
        {
            _credential = new NetworkCredential();
        }

        public override bool CanMerge(BaseDeviceSource source)
        {
            return false;
        }

        internal override BaseDeviceVariable CreateVariable(Data.BaseDeviceVariable data)
        {
            if (data is AlveMex.Data.IPCameraVariable)
                return new IPCameraVariable(data as AlveMex.Data.IPCameraVariable);

            return new IPCameraVariable(new AlveMex.Data.IPCameraVariable { Name = data.Name });
        }

        protected override async Task Connect(CancellationToken cancellationToken)
        {
            var tag = Authentication.ToString() + Username + Password + Protocol;

            if (tag != _currentTag)
            {
                _currentTag = tag;
                _credential.UserName = Username;
                _credential.Password = Password;

                // Null only when both fields are empty; a username with an empty password still
                // produces a credential.
                _currentCredentials = (!string.IsNullOrEmpty(Username) || !string.IsNullOrEmpty(Password)) ? _credential : null;
                _cameraConnection = CameraConnection.Get(Authentication, _currentCredentials, GetCodec(), Protocol);
            }

            await Task.Delay(1);

            // Every variable receives the same URL, rebuilt on each connect so edited settings
            // take effect.
            foreach (var variable in Variables)
                variable.SetVariable(GetVideoUrl());
        }

        protected override async Task DoWork(CancellationToken cancellationToken)
        {
            // No polling happens: the work loop only waits 30 seconds, or less if cancelled.
            await Task.Delay(30000, cancellationToken);
        }

        protected override void OnStop()
        {
            base.OnStop();

            // Variables are reset after the base stop so they no longer hold the stream URL.
            foreach (var variable in Variables)
                variable.ResetVariable();
        }

        protected override Task SetVariableFromView(BaseDeviceVariable variable, string value, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public string GetVideoUrl()
        {
            var port = Port != 0 ? Port : 80;
            var host = string.Format("{0}://{1}:{2}", (Protocol ?? "http").ToLower(), HostName, port);
            return string.Format("{0}/{1}", host, VideoURI.TrimStart('/'));
        }

        private IPCameraCodec GetCodec()
        {
            // Case-insensitive, e.g. "RTSP" gives FFmpeg, while "HTTP" or a null protocol gives
            // MJPEG.
            if (Protocol?.ToLower().StartsWith("rtsp") ?? false)
                return Communication.IPCameraCodec.FFmpeg;
            return Communication.IPCameraCodec.MJPEG;
        }

        public StreamProperties GetStreamProperties(string source)
        {
            if (string.IsNullOrEmpty(source))
                return null;

            var codec = (source.ToLower().StartsWith("rt")) ? StreamDecoder.Rtsp : StreamDecoder.Mjpeg;

            return new StreamProperties
            {
                Codec = codec,
                RefreshRate = Data.RefreshRate,
                Url = source,
                Credentials = _currentCredentials
            };
        }

        public Task<CameraStream> GetPoster(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }
        public Task TakeSnapshot(CancellationToken cancellationToken)
        {
            // Completes at once without taking a snapshot.
            return Task.FromResult(0);
        }
        public async Task<CameraStream> GetStream(string url, CancellationToken cancellationToken)
        {
            // RTSP-style URLs are rejected here; others go to the connection built in Connect.
            if (url != null && url.ToLower().StartsWith("rt"))
                throw new NotSupportedException();

            return await _cameraConnection.GetStream(url, cancellationToken);
        }

        internal override Task<IEnumerable<Data.Device>> GetAutoGenObjects(Data.BaseDeviceSource sourceData, BaseDeviceSource source, CancellationToken cancellationToken)
        {
            var result = new List<Data.Device>();

            // Produces exactly one device, marked as a video stream and named after the source's
            // display name.
            var builder = new DeviceBuilder("IPCamera")
            {
                Name = Data.DisplayName,
                IsVideoStream = true
            };

            result.Add(builder.Build());

            return Task.FromResult(result as IEnumerable<Data.Device>);
        }

    }
}
