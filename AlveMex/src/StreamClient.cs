using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AlveMex.Data;

using Xamarin.Forms;

/// <summary>
/// ConnectAsync must run before FetchStreamAsync, because it sets the base URI, channel and URL
/// templates the probe loop reads.
/// </summary>
internal sealed class StreamClient
{
    private string host;
    private int port;
    private string channelName;
    private NamedPage[] urlTemplates;

    private HttpClient httpClient;
    private Uri baseUri;

    private bool isRtsp;
    private NetworkCredential credential;
    private bool shortConnections;

    private bool isReachable;
    private int currentIndex;

    public StreamClient(bool ignoreSystemProxy, bool rtsp, NetworkCredential credential, bool shortConnections)
    {
        this.isRtsp = rtsp;
        this.credential = credential;
        this.shortConnections = shortConnections;

        var isAndroid = DeviceHub.GetInstance().GetPlatform() == MobileOS.Android;

        if (!rtsp)
        {
            // For RTSP the handler gets no credential. The Basic header is added by hand in
            // ConnectAsync and ProbeAsync instead.
            this.httpClient = HttpClientFactory.Create(isAndroid, true, ignoreSystemProxy, this.credential, true);
        }
        else
        {
            this.httpClient = HttpClientFactory.Create(isAndroid, true, ignoreSystemProxy, null, true);
        }
    }

    public bool IsReachable()
    {
        return this.isReachable;
    }

    private void SetReachable(bool value)
    {
        this.isReachable = value;
    }

    public int GetCurrentIndex()
    {
        return this.currentIndex;
    }

    private void SetCurrentIndex(int value)
    {
        this.currentIndex = value;
    }

    public async Task<DeviceEndpoint> FetchStreamAsync(CancellationToken cancel)
    {
        DateTime begin = DateTime.Now;

        // Escaped because the values go into a URL, so "p@ss" becomes "p%40ss". A null credential
        // or null field gives an empty string.
        string username = (this.credential?.UserName != null) ? Uri.EscapeDataString(this.credential.UserName) : string.Empty;
        string password = (this.credential?.Password != null) ? Uri.EscapeDataString(this.credential.Password) : string.Empty;

        // Resumes from the stored index, which ConnectAsync resets to 0. After a hit, the index
        // stays on the template that answered. If nothing answers, it ends equal to Length.
        for(this.SetCurrentIndex(this.GetCurrentIndex()); this.GetCurrentIndex() < this.urlTemplates.Length; this.SetCurrentIndex(this.GetCurrentIndex() + 1))
        {
            string path = this.urlTemplates[this.GetCurrentIndex()].GetName();

            path = path.Replace("[username]", username);
            path = path.Replace("[password]", password);

            path = path.Replace("[channel]", this.channelName);
            path = path.Replace("[width]", "320");
            path = path.Replace("[height]", "240");

            DeviceEndpoint result = await this.OpenStreamAsync(new Uri(this.baseUri, path), cancel);


            if (result != null)
                return result;

            // Checked only after a failed probe, so the total can run past 60 seconds by up to one
            // probe's duration.
            if (DateTime.Now.Subtract(begin).TotalSeconds >= 60)
            {
                throw new TimeoutException();
            }
        }

        return null;
    }

    public async Task ConnectAsync(string host, int port, string path, NamedPage[] paths, bool useHttpRequestMessage, CancellationToken cancel)
    {
        this.host = host;
        this.port = port;
        this.channelName = path;
        // The scheme is always http, even in RTSP mode. An absolute template replaces this base
        // when resolved.
        this.baseUri = (new UriBuilder("http", this.host, this.port)).Uri;
        this.SetCurrentIndex(0);
        this.urlTemplates = paths;

        if (useHttpRequestMessage)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, this.baseUri))
            {
                if (this.isRtsp && this.credential != null)
                {
                    request.Headers.TryAddWithoutValidation("Authorization",
                        "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(this.credential.UserName + ":" + this.credential.Password)));
                }

                using (HttpResponseMessage response = await this.httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel))
                {
                    // Any response, even an error status, marks the host reachable before the
                    // status is checked.
                    this.SetReachable(true);
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // A 401 becomes UnauthorizedAccessException. Other failure codes surface
                        // as HttpRequestException from EnsureSuccessStatusCode.
                        throw new UnauthorizedAccessException("Invalid Username or Password");
                    }
                    response.EnsureSuccessStatusCode();
                }
            }
        }
    }

    /// <summary>
    /// Returns null when this URL gives no stream. In non-RTSP mode, an image or multipart reply
    /// that failed to read is retried once with an explicit Basic header, and a 401 on that retry
    /// counts as no stream.
    /// </summary>
    public async Task<DeviceEndpoint> OpenStreamAsync(Uri uri, CancellationToken cancel)
    {
        ProbeResult result = await this.ProbeAsync(uri, this.isRtsp, cancel);

        switch (result)
        {
            case ProbeResult.Success:
                return new DeviceEndpoint(uri, this.isRtsp);
            case ProbeResult.ReadFailed:
                if (this.isRtsp)
                    return null;
                break;
            default:
                return null;
        }

        try
        {
            if (await this.ProbeAsync(uri, true, cancel) == ProbeResult.Success)
                return new DeviceEndpoint(uri, true);
        }
        catch (UnauthorizedAccessException)
        {
        }

        return null;
    }

    /// <summary>
    /// Success needs an image or multipart content type and the first 10 body bytes. Any other
    /// content type gives NoStream, whatever the status. A timeout gives NoStream, and a 401
    /// throws.
    /// </summary>
    private async Task<ProbeResult> ProbeAsync(Uri url, bool useAuth, CancellationToken cancel)
    {
        try
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                if (this.shortConnections)
                {
                    request.Headers.ConnectionClose = true;
                }

                // The six-second limit is per request. A TimeoutException is caught below as
                // NoStream.
                RequestTimeout.SetTimeout(request, System.TimeSpan.FromSeconds(6));

                if (useAuth)
                {
                    if (this.credential != null)
                    {
                        request.Headers.TryAddWithoutValidation("Authorization", 
                            "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(this.credential.UserName + ":" + this.credential.Password)));
                    }
                }

                using (HttpResponseMessage response = await this.httpClient.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel))
                {
                    this.SetReachable(true);

                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new UnauthorizedAccessException("Invalid Username or Password");
                    }

                    if(HeaderParser.TryParseContentType(response.Content.Headers, out string text, out string text2) && (text.StartsWith("image") || text.StartsWith("multipart")))
                    {
                        try
                        {
                            using (System.IO.Stream stream = await response.Content.ReadAsStreamAsync())
                            {
                                // Reading bytes proves data flows, not just headers.
                                // WithCancellation ends the wait even if the read ignores the
                                // token.
                                await StreamExtensions.ReadExactlyAsync(stream, 10, cancel).WithCancellation(cancel);
                            }
                            return ProbeResult.Success;
                        }
                        catch
                        {
                            // Caller cancellation propagates, and only other read errors count as
                            // ReadFailed.
                            cancel.ThrowIfCancellationRequested();

                            return ProbeResult.ReadFailed;
                        }
                    }
                }
            }
        }
        catch(TimeoutException)
        {
        }

        return ProbeResult.NoStream;
    }

    /// <summary>
    /// Sends one RTSP OPTIONS request and checks only the first read, up to 200 bytes, for "200
    /// OK". Any exception yields false.
    /// </summary>
    private async Task<bool> CheckRtspAsync(string host, string username, string password, CancellationToken token)
    {
        bool get = false;

        try
        {
            var uri = new Uri(host);
            string data = "OPTIONS " + host + " RTSP/1.0\r\nCSeq: 1\r\nUser-Agent: AlveMex\r\nAccept: */*\r\n";

            if (!string.IsNullOrEmpty(username))
            {
                string stuff = Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
                data += ("Authorization: Basic " + stuff + "\r\n");
            }
            // The blank line ends the RTSP header block, so the Authorization line has to be added
            // before it.
            data += "\r\n";

            RtspConnection tcpConnect = new RtspConnection();

            await tcpConnect.ConnectAsync(uri.DnsSafeHost, uri.Port, token);

            byte[] bytes = Encoding.UTF8.GetBytes(data);
            await tcpConnect.GetWriteStream().WriteAsync(bytes, 0, bytes.Length);

            byte[] response = new byte[200];
            int bytePos = await tcpConnect.GetReadStream().ReadAsync(response, 0, response.Length);
            if (bytePos > 0 && Encoding.UTF8.GetString(response, 0, bytePos).IndexOf("200 OK", StringComparison.Ordinal) != -1)
            {
                get = true;
            }

            tcpConnect.Close();

        }
        catch(Exception)
        {
        }
        return get;
    }

    private enum ProbeResult
    {
        Success = 0,
        NoStream = 1,
        ReadFailed = 2
    }
}
