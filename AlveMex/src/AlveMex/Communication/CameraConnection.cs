using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;
using AlveMex.Net.Http;

namespace AlveMex.Communication
{
    /// <summary>
    /// Reads camera images over HTTP(S): a JPEG snapshot or a multipart MJPEG stream, with the
    /// camera's credentials. One connection is shared per authentication, credentials, codec and
    /// protocol. RTSP addresses are played from GetStreamProperties, not read here.
    /// </summary>
    internal class CameraConnection : ICameraConnection
    {
        static readonly Dictionary<string, CameraConnection> _connections = new Dictionary<string, CameraConnection>();

        public IPCameraAuthentication Authentication { get; }
        public NetworkCredential Credentials { get; }
        public IPCameraCodec Codec { get; }
        public string Protocol { get; }

        public bool IsConnected => true;

        public event EventHandler Connected;

        CameraConnection(IPCameraAuthentication authentication, NetworkCredential credentials, IPCameraCodec codec, string protocol)
        {
            Authentication = authentication;
            Credentials = credentials;
            Codec = codec;
            Protocol = protocol;
        }

        public static CameraConnection Get(IPCameraAuthentication authentication, NetworkCredential credentials, IPCameraCodec codec, string protocol)
        {
            string key = string.Join(":", authentication, credentials?.UserName, credentials?.Password, codec, protocol?.ToLower());
            lock (_connections)
            {
                if (!_connections.TryGetValue(key, out var connection))
                {
                    connection = new CameraConnection(authentication, credentials, codec, protocol);
                    _connections[key] = connection;
                }
                return connection;
            }
        }

        public async Task<CameraStream> GetStream(string url, CancellationToken cancellationToken)
        {
            // Basic credentials are sent with the first request; Auto and Digest answer the
            // camera's challenge through the handler's credentials.
            var client = HttpClientManager.Get(managed: true, credentials: Authentication == IPCameraAuthentication.Basic ? null : Credentials, noReUsePool: Codec == IPCameraCodec.MJPEG);
            var request = new HttpRequestMessage(System.Net.Http.HttpMethod.Get, url);
            if (Authentication == IPCameraAuthentication.Basic && Credentials != null)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes(Credentials.UserName + ":" + Credentials.Password)));
            }
            var response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
            response.EnsureSuccessStatusCode();

            MediaTypeHeaderValue contentType = response.Content.Headers.ContentType;
            // A multipart/x-mixed-replace answer is an MJPEG stream; its parts are split on the
            // boundary.
            string boundary = contentType?.Parameters.FirstOrDefault(p => string.Equals(p.Name, "boundary", StringComparison.OrdinalIgnoreCase))?.Value?.Trim('"');
            var stream = await response.Content.ReadAsStreamAsync();
            return new CameraStream(stream, boundary, contentType?.MediaType);
        }

        public StreamProperties GetStreamProperties(string url)
        {
            if (string.IsNullOrEmpty(url))
                return null;

            return new StreamProperties
            {
                Codec = (url.ToLower().StartsWith("rt") || Codec == IPCameraCodec.FFmpeg) ? StreamDecoder.Rtsp : StreamDecoder.Mjpeg,
                IsSnapshot = Codec == IPCameraCodec.JPEG,
                Url = url,
                Credentials = Credentials
            };
        }

        public Task<CameraStream> GetPoster(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public Task TakeSnapshot(CancellationToken cancellationToken)
        {
            return Task.FromResult(0);
        }
    }
}
