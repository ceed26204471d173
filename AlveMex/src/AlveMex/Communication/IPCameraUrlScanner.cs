/*
 * Probes a camera host for a working image or stream URL by filling placeholders in candidate path
 * templates and sending HTTP GET requests. Start must run first: it stores the host, port, channel
 * and candidate list, builds an http base address, resets ScanIndex, and can check the root URL.
 * Scan then walks the candidates from ScanIndex and returns the first one whose response has an
 * image or multipart media type and yields bytes. Because ScanIndex moves past that hit, a later
 * Scan call resumes with the next candidate. TestUrl retries with a Basic header when the first
 * read fails.
 */
using AlveMex.Data;
using AlveMex.Net.Http;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace AlveMex.Communication
{
    internal class IPCameraUrlScanner
    {
        /// <summary>
        /// Good means the media type matched and the first bytes were read. FailedToRead means the
        /// type matched but reading threw without a cancel request. Bad covers every other outcome,
        /// including timeouts.
        /// </summary>
        private enum UrlTestResult
        {
            Good,
            Bad,
            FailedToRead
        }

        /// <summary>
        /// Set to true once any response headers arrive, in Start or in a URL test, whatever the
        /// status code. The shown code never resets it to false.
        /// </summary>
        public bool IsConnected { get; private set; }
        /// <summary>
        /// Position in _cameraUrls where the next Scan call begins; Start resets it to 0.
        /// </summary>
        public int ScanIndex { get; private set; }

        private string _host;
        private int _port;
        private string _channel;
        private IPCameraUrl[] _cameraUrls;
        private HttpClient _client;
        private Uri _baseAddress;
        /// <summary>
        /// When true, the client is built without credentials and each request carries a hand-built
        /// Basic Authorization header instead.
        /// </summary>
        private bool _forceBasicAuthentication;
        private NetworkCredential _credentials;
        private bool _manualSearch;

        public IPCameraUrlScanner(bool ignoreCertificateErrors, bool forceBasicAuthentication, NetworkCredential credentials, bool manualSearch)
        {
            _forceBasicAuthentication = forceBasicAuthentication;
            _credentials = credentials;
            _manualSearch = manualSearch;
            var iOS = DeviceService.Current.Platform == MobileOS.iOS;
            // Credentials go to the client only when Basic auth is not forced, so the client's own
            // authentication and the manual header are never used together.
            if (!forceBasicAuthentication)
            {
                _client = HttpClientManager.Get(iOS, saveCookies: true, ignoreCertificateErrors: ignoreCertificateErrors,
                    credentials: _credentials,
                    autoRedirect: true);
            }
            else
            {
                _client = HttpClientManager.Get(iOS, saveCookies: true, ignoreCertificateErrors: ignoreCertificateErrors, credentials: null,
                    autoRedirect: true);
            }
        }

        public async Task<IPCameraUrlResult> Scan(CancellationToken cancellationToken)
        {
            var startTime = DateTime.Now;
            var index = this.ScanIndex;
            // Credentials are percent-escaped because they are inserted into the URL, so a user
            // name "a b" becomes "a%20b". Null credentials give empty strings.
            string usr = _credentials?.UserName != null ? Uri.EscapeDataString(_credentials.UserName) : string.Empty;
            string pwd = _credentials?.Password != null ? Uri.EscapeDataString(_credentials.Password) : string.Empty;
            this.ScanIndex = index;
            while (this.ScanIndex < _cameraUrls.Length)
            {
                var urlFormat = _cameraUrls[this.ScanIndex].Url;
                urlFormat = urlFormat.Replace("[username]", usr);
                urlFormat = urlFormat.Replace("[password]", pwd);
                urlFormat = urlFormat.Replace("[channel]", _channel);
                // Templates with size placeholders always request 320x240.
                urlFormat = urlFormat.Replace("[width]", "320");
                urlFormat = urlFormat.Replace("[height]", "240");
                // The filled template is resolved against the base address; a template that is
                // itself an absolute URI replaces the base entirely.
                var result = await TestUrl(new Uri(_baseAddress, urlFormat), cancellationToken);
                if (result != null)
                {
                    this.ScanIndex++;
                    return result;
                }

                // To prevent this from taking forever, bail out after 60 seconds
                if (DateTime.Now.Subtract(startTime).TotalSeconds >= 60)
                    throw new TimeoutException();

                // Advances after a failed path. A successful return also moves ScanIndex past the
                // path that worked.
                this.ScanIndex++;
            }
            // Reached when every candidate from ScanIndex onward has failed, or when none remain.
            return null;
        }

        public async Task Start(string host, int port, string channel, IPCameraUrl[] cameraUrls, bool testRootUrl, CancellationToken cancellationToken)
        {
            _host = host;
            _port = port;
            _channel = channel;
            // The base address always uses the http scheme, whatever the port.
            _baseAddress = new UriBuilder("http", _host, _port).Uri;
            this.ScanIndex = 0;
            _cameraUrls = cameraUrls;
            if (testRootUrl)
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, _baseAddress))
                {
                    // The root check adds the header only when Basic auth is forced and
                    // credentials exist.
                    if (_forceBasicAuthentication && _credentials != null)
                    {
                        request.Headers.TryAddWithoutValidation("Authorization", "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(_credentials.UserName + ":" + _credentials.Password)));
                    }
                    using (var response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                    {
                        this.IsConnected = true;
                        // A 401 is raised as UnauthorizedAccessException before
                        // EnsureSuccessStatusCode, so callers can tell bad credentials apart from
                        // other HTTP errors, which surface as HttpRequestException.
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                            throw new UnauthorizedAccessException("Invalid Username or Password");
                        response.EnsureSuccessStatusCode();
                    }
                }
            }
        }

        public async Task<IPCameraUrlResult> TestUrl(Uri url, CancellationToken cancellationToken)
        {
            // The first attempt follows the forced-auth setting. An UnauthorizedAccessException
            // here is not caught, so it propagates out of Scan.
            switch (await TestUrlPrivate(url, _forceBasicAuthentication, cancellationToken))
            {
                case UrlTestResult.Good:
                    return new IPCameraUrlResult(url, _forceBasicAuthentication);
                case UrlTestResult.FailedToRead:
                    // The retry with a Basic header runs only when the header was not already
                    // sent. A 401 on the retry is swallowed, so the candidate just counts as
                    // failed.
                    if (!_forceBasicAuthentication)
                    {
                        try
                        {
                            //Try again, but with authentication headers
                            if (await TestUrlPrivate(url, addBasicAuthHeader: true, cancellationToken: cancellationToken) == UrlTestResult.Good)
                                return new IPCameraUrlResult(url, useBasicAuth: true);
                        }
                        catch (UnauthorizedAccessException)
                        { }
                    }
                    break;
            }

            return null;
        }

        /// <summary>
        /// Sends one GET, treats a 401 as an exception, and classifies the response by its content
        /// media type and whether its first bytes can be read.
        /// </summary>
        private async Task<UrlTestResult> TestUrlPrivate(Uri url, bool addBasicAuthHeader, CancellationToken cancellationToken)
        {
            try
            {
                using (var request = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    if (_manualSearch)
                    {
                        //Close the connection so that less open ports are open during a search
                        request.Headers.ConnectionClose = true;
                    }
                    // The per-request timeout surfaces as a TimeoutException, which the outer
                    // catch maps to Bad.
                    request.SetTimeout(TimeSpan.FromSeconds(6));
                    if (addBasicAuthHeader && _credentials != null)
                    {
                        request.Headers.TryAddWithoutValidation("Authorization", "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(_credentials.UserName + ":" + _credentials.Password)));
                    }
                    using (var response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken))
                    {
                        this.IsConnected = true;
                        if (response.StatusCode == HttpStatusCode.Unauthorized)
                            throw new UnauthorizedAccessException("Invalid Username or Password");

                        string mediaType, boundary;
                        // Apart from 401, the status code is not checked. A response with no
                        // parsable media type, or with another type such as text/html, falls
                        // through to Bad.
                        if (response.Content.Headers.TryGetMediaType(out mediaType, out boundary))
                        {
                            if ((mediaType.StartsWith("image") || mediaType.StartsWith("multipart")))
                            {
                                try
                                {
                                    using (var stream = await response.Content.ReadAsStreamAsync())
                                    {
                                        // Reading 10 bytes confirms that data actually flows; the
                                        // bytes themselves are not inspected.
                                        var bytes = await stream.ReadBytes(10, cancellationToken).WithCancellation(cancellationToken);
                                        return UrlTestResult.Good;
                                    }
                                }
                                catch
                                {
                                    //If an OperationCanceledException is thrown due to a cancel request by the user
                                    //Then don't return UrlTestResult.FailedToRead
                                    cancellationToken.ThrowIfCancellationRequested();
                                    return UrlTestResult.FailedToRead;
                                }
                            }
                        }
                    }
                }
            }
            catch (TimeoutException)
            { }

            return UrlTestResult.Bad;
        }

        /// <summary>
        /// Sends an RTSP OPTIONS request over a raw socket and returns true if the reply contains
        /// "200 OK" in any letter case. Any exception yields false.
        /// </summary>
        private async Task<bool> SendRTSPReq(string addr, string login, string password, CancellationToken cancellationToken)
        {
            bool isRtspOk = false;

            try
            {
                var uri = new Uri(addr);
                // The CSeq is fixed at 1 because only a single request is sent on the connection.
                string request = "OPTIONS " + addr + " RTSP/1.0\r\n" +
                                 "CSeq: 1\r\n" +
                                 "User-Agent: AlveMex\r\n" +
                                 "Accept: */*\r\n";

                // The Authorization header is added only when a login is given; the password is
                // then used even if it is null or empty.
                if (!string.IsNullOrEmpty(login))
                {
                    string auth = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(login + ":" + password));
                    request += "Authorization: Basic " + auth + "\r\n";
                }

                // The blank line ends the header block, which RTSP, like HTTP, needs before the
                // server replies.
                request += "\r\n";

                var sock = new StreamSocket();
                await sock.Connect(uri.DnsSafeHost, uri.Port, cancellationToken);

                byte[] bytesSend = System.Text.Encoding.UTF8.GetBytes(request);
                await sock.OutputStream.WriteAsync(bytesSend, 0, bytesSend.Length);

                // Receive the response
                byte[] bytesReceived = new byte[200];
                // Only this single read of up to 200 bytes is examined, so the status line must
                // arrive within it.
                int readBytes = await sock.InputStream.ReadAsync(bytesReceived, 0, bytesReceived.Length);

                var rstpResponse = System.Text.Encoding.UTF8.GetString(bytesReceived, 0, readBytes);
                if (readBytes > 0 && rstpResponse.IndexOf("200 OK", StringComparison.OrdinalIgnoreCase) != -1)
                {
                    isRtspOk = true;
                }

                sock.Close();

            }
            catch (Exception)
            {
            }

            return isRtspOk;
        }
    }
}
