/*
 * Edits an existing IP camera source. On save, it splits a full video URL into protocol, host,
 * port, path and credentials before the base save runs. Only URLs that begin with http or rtsp and
 * parse as absolute URIs are split; the http prefix also admits https. Other URLs are saved as
 * entered. The source's first device takes the source's display name, and the connection check
 * completes at once without contacting the camera.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using Xamarin.Essentials;

namespace AlveMex.Communication
{
    sealed class IPCameraEditor : ExistingSourceEditor
    {
        public IPCameraEditor(BaseDeviceSource source) : base(source)
        {
        }

        public override Task<bool> Save(CancellationToken cancellationToken)
        {
            var camera = SourceData as Data.IPCamera;
            var url = camera?.VideoURI;
            if (url != null && (url.ToLower().StartsWith("http") || url.ToLower().StartsWith("rtsp"))
                && Uri.TryCreate(url, UriKind.Absolute, out var uri))
            {

                camera.Protocol = uri.Scheme.ToUpper();
                camera.HostName = uri.Host;
                camera.VideoURI = uri.PathAndQuery?.TrimStart('/');

                // When the URL gives no port, the scheme's usual port is stored explicitly: 80 for
                // HTTP, 443 for HTTPS and 554 for RTSP.
                if (uri.IsDefaultPort)
                {
                    int defaultPort = 80;
                    switch (camera.Protocol)
                    {
                        case "HTTP":
                            defaultPort = 80;
                            break;
                        case "HTTPS":
                            defaultPort = 443;
                            break;
                        case "RTSP":
                            defaultPort = 554;
                            break;
                    }
                    camera.Port = defaultPort;
                }
                else
                {
                    camera.Port = uri.Port;
                }
                if (!String.IsNullOrEmpty(uri.UserInfo))
                {
                    var credentials = HttpUtility.GetCredentials(uri);
                    camera.Username = credentials.UserName;
                    camera.Password = credentials.Password;
                }
            }
            var device = SourceData?.Devices?.FirstOrDefault();
            if (device != null)
            {
                device.DisplayName = SourceData.DisplayName;
            }
            return base.Save(cancellationToken);
        }

        public override Task PrepareSave(CancellationToken cancellationToken)
        {
            return base.PrepareSave(cancellationToken);
        }

        protected override Task ValidateConnection(CancellationToken cancellationToken)
        {
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Hides authentication, refresh rate and the device list from the editor; every other
        /// property falls back to the base rule.
        /// </summary>
        public override bool IsVisible(string propertyName, bool visible)
        {
            switch (propertyName)
            {
                case nameof(Data.IPCamera.Authentication):
                    return false;

                case nameof(Data.IPCamera.RefreshRate):
                    return false;

                // We do not support custom devices from this screen
                case nameof(Data.BaseDeviceSource.Devices):
                    return false;
            }
            return base.IsVisible(propertyName, visible);
        }
    }
}
