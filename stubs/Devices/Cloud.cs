// Stand-in for the vendors' clouds the cloud sources reach: an HTTP proxy on 127.0.0.1 (CONNECT tunnels whose TLS it ends
// with a certificate for the requested host, signed by a CA it makes at start; plain http:// in absolute form) that answers
// each vendor's hosts from a small account kept in memory (the classes of Cloud/). Point the app at it with
// HTTPS_PROXY=http://127.0.0.1:<port> HTTP_PROXY=http://127.0.0.1:<port> NO_PROXY=127.0.0.1,localhost SSL_CERT_FILE=<the CA file>.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace AlveMex.Devices
{
    static class Cloud
    {
        static X509Certificate2 ca;
        static readonly ConcurrentDictionary<string, X509Certificate2> certificates = new ConcurrentDictionary<string, X509Certificate2>();
        static CloudVendor[] vendors;

        /// <summary>The proxy's own port, for answers that name this machine as a LAN address.</summary>
        internal static int Port;

        /// <summary>
        /// Serves the proxy on 127.0.0.1:port; every vendor signs in with the user and password (a token where the vendor
        /// takes one).
        /// </summary>
        public static async Task RunAsync(int port, string user, string password, CancellationToken cancellationToken)
        {
            using (var key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=AlveMex cloud stand-in CA", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
                request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(request.PublicKey, false));
                ca = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            }
            string caFile = Path.Combine(Path.GetTempPath(), $"alvemex-cloud-{port}-ca.pem");
            File.WriteAllText(caFile, ca.ExportCertificatePem());
            vendors = typeof(CloudVendor).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(CloudVendor)) && !t.IsAbstract)
                .Select(t => (CloudVendor)Activator.CreateInstance(t)).ToArray();
            foreach (var vendor in vendors)
                vendor.SetAccount(user, password);

            Port = port;
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"cloud proxy on http://127.0.0.1:{port} (user {user}, password {password})");
            Console.WriteLine("ca certificate: " + caFile);
            using (cancellationToken.Register(() => listener.Stop()))
            {
                while (!cancellationToken.IsCancellationRequested)
                {
                    TcpClient client;
                    try { client = await listener.AcceptTcpClientAsync(cancellationToken); }
                    catch when (cancellationToken.IsCancellationRequested) { break; }
                    _ = Task.Run(() => Connection(client, cancellationToken));
                }
            }
        }

        static async Task Connection(TcpClient client, CancellationToken cancellationToken)
        {
            using (client)
            {
                Stream stream = client.GetStream();
                string tunnelHost = null;
                try
                {
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        var request = await CloudRequest.Read(stream);
                        if (request == null)
                            return;
                        if (request.Method == "CONNECT")
                        {
                            // The tunnel's TLS ends here, with a certificate for the host asked for.
                            tunnelHost = request.Target.Split(':')[0];
                            await Write(stream, "HTTP/1.1 200 Connection Established\r\n\r\n");
                            var tls = new SslStream(stream);
                            await tls.AuthenticateAsServerAsync(Certificate(tunnelHost));
                            stream = tls;
                            continue;
                        }
                        request.Scheme = tunnelHost != null ? "https" : "http";
                        // A target of the origin form ("/path") is no absolute URI, though Unix reads it as a file path.
                        var uri = !request.Target.StartsWith("/") && Uri.TryCreate(request.Target, UriKind.Absolute, out var absolute) ? absolute
                            : new Uri($"{request.Scheme}://{tunnelHost ?? request.Header("Host") ?? "localhost"}{request.Target}");
                        request.Host = tunnelHost ?? uri.Host;
                        request.Path = uri.AbsolutePath;
                        request.Query = uri.Query.TrimStart('?');
                        CloudReply reply;
                        var vendor = vendors.FirstOrDefault(v => v.Hosts.Any(h => h == request.Host || (h.StartsWith("*.") && request.Host.EndsWith(h.Substring(1)))));
                        if (vendor == null)
                            reply = CloudReply.Text("no vendor answers " + request.Host, 404);
                        else
                        {
                            try { reply = await vendor.Handle(request) ?? CloudReply.Text("not found", 404); }
                            catch (Exception ex) { reply = CloudReply.Text(ex.Message, 500); }
                        }
                        Console.WriteLine($"{request.Method} {request.Scheme}://{request.Host}{request.Path} -> {reply.Status}{(reply.Note != null ? " " + reply.Note : "")}");
                        if (!await reply.Write(stream, cancellationToken))
                            return;
                    }
                }
                catch (Exception)
                {
                    // The client closed the connection or gave up its TLS handshake.
                }
            }
        }

        static X509Certificate2 Certificate(string host) => certificates.GetOrAdd(host, name =>
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=" + name, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName(name);
            request.CertificateExtensions.Add(names.Build());
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
            request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
            request.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(ca, true, false));
            byte[] serial = RandomNumberGenerator.GetBytes(12);
            using var leaf = request.Create(ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddMonths(6), serial);
            using var withKey = leaf.CopyWithPrivateKey(key);
            return X509CertificateLoader.LoadPkcs12(withKey.Export(X509ContentType.Pkcs12), null);
        });

        internal static Task Write(Stream stream, string text) => stream.WriteAsync(Encoding.ASCII.GetBytes(text)).AsTask();
    }

    /// <summary>One request as the vendor's host gets it.</summary>
    sealed class CloudRequest
    {
        public string Method, Target, Scheme, Host, Path, Query;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public string Text => Encoding.UTF8.GetString(Body);

        /// <summary>The body as JSON, or null.</summary>
        public JsonNode Json
        {
            get
            {
                try { return JsonNode.Parse(Text); }
                catch (System.Text.Json.JsonException) { return null; }
            }
        }

        public string Header(string name) => Headers.TryGetValue(name, out var value) ? value : null;

        /// <summary>A value of the query string.</summary>
        public string Arg(string name) => HttpUtility.ParseQueryString(Query ?? "")[name];

        /// <summary>A value of a form body (application/x-www-form-urlencoded).</summary>
        public string Form(string name) => HttpUtility.ParseQueryString(Text)[name];

        /// <summary>The token of an `Authorization: Bearer` header.</summary>
        public string Bearer => Header("Authorization") is string a && a.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? a.Substring(7).Trim() : null;

        /// <summary>Reads one request (head and body, by length or chunked); null at the end of the stream.</summary>
        public static async Task<CloudRequest> Read(Stream stream)
        {
            string line = await ReadLine(stream);
            if (string.IsNullOrEmpty(line))
                return null;
            string[] parts = line.Split(' ');
            var request = new CloudRequest { Method = parts[0], Target = parts.Length > 1 ? parts[1] : "/" };
            while (!string.IsNullOrEmpty(line = await ReadLine(stream)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                    request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            if (request.Method == "CONNECT")
                return request;
            var body = new MemoryStream();
            if ((request.Header("Transfer-Encoding") ?? "").Contains("chunked", StringComparison.OrdinalIgnoreCase))
            {
                int size;
                while ((size = Convert.ToInt32((await ReadLine(stream) ?? "0").Split(';')[0].Trim(), 16)) > 0)
                {
                    await Copy(stream, body, size);
                    await ReadLine(stream);
                }
                while (!string.IsNullOrEmpty(await ReadLine(stream)))
                {
                }
            }
            else if (long.TryParse(request.Header("Content-Length"), out long length))
                await Copy(stream, body, length);
            request.Body = body.ToArray();
            return request;
        }

        static async Task Copy(Stream from, Stream to, long count)
        {
            var buffer = new byte[8192];
            while (count > 0)
            {
                int read = await from.ReadAsync(buffer, 0, (int)Math.Min(buffer.Length, count));
                if (read == 0)
                    throw new IOException("the body ended early");
                await to.WriteAsync(buffer, 0, read);
                count -= read;
            }
        }

        static async Task<string> ReadLine(Stream stream)
        {
            var line = new List<byte>();
            var one = new byte[1];
            while (true)
            {
                if (await stream.ReadAsync(one, 0, 1) == 0)
                    return line.Count == 0 ? null : Encoding.UTF8.GetString(line.ToArray());
                if (one[0] == '\n')
                    return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
                line.Add(one[0]);
            }
        }
    }

    /// <summary>The answer to a request: a whole body, or a stream of chunks (server-sent events) written until it ends.</summary>
    sealed class CloudReply
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = new byte[0];
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        /// <summary>Writes the body chunk by chunk (each string one chunk) until the task ends.</summary>
        public Func<Func<string, Task>, CancellationToken, Task> Stream;
        /// <summary>What the proxy prints after the status (a command done, an error given).</summary>
        public string Note;

        public static CloudReply Json(JsonNode json, int status = 200) => Text(json?.ToJsonString() ?? "null", status, "application/json");

        public static CloudReply Text(string text, int status = 200, string contentType = "text/plain") =>
            new CloudReply { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };

        public static CloudReply Redirect(string location)
        {
            var reply = Text("", 302);
            reply.Headers["Location"] = location;
            return reply;
        }

        /// <summary>Writes the reply; false when the connection is to close after it (a stream).</summary>
        internal async Task<bool> Write(System.IO.Stream stream, CancellationToken cancellationToken)
        {
            var head = new StringBuilder($"HTTP/1.1 {Status} {(HttpStatusCode)Status}\r\nContent-Type: {ContentType}\r\n");
            foreach (var header in Headers)
                head.Append($"{header.Key}: {header.Value}\r\n");
            if (Stream == null)
            {
                head.Append($"Content-Length: {Body.Length}\r\n\r\n");
                await Cloud.Write(stream, head.ToString());
                await stream.WriteAsync(Body, cancellationToken);
                await stream.FlushAsync(cancellationToken);
                return true;
            }
            head.Append("Transfer-Encoding: chunked\r\nConnection: close\r\n\r\n");
            await Cloud.Write(stream, head.ToString());
            await stream.FlushAsync(cancellationToken);
            await Stream(async text =>
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                await Cloud.Write(stream, bytes.Length.ToString("x") + "\r\n");
                await stream.WriteAsync(bytes, cancellationToken);
                await Cloud.Write(stream, "\r\n");
                await stream.FlushAsync(cancellationToken);
            }, cancellationToken);
            await Cloud.Write(stream, "0\r\n\r\n");
            return false;
        }
    }

    /// <summary>
    /// One vendor's cloud: the hosts it answers ("*.example.com" for all names under it) and its account. The OAuth
    /// members serve the authorize page (straight back to the redirect address with a code) and the token endpoint.
    /// </summary>
    abstract class CloudVendor
    {
        protected string User, Password;
        readonly HashSet<string> codes = new HashSet<string>(), tokens = new HashSet<string>();
        protected readonly object Gate = new object();

        public abstract string[] Hosts { get; }

        public abstract Task<CloudReply> Handle(CloudRequest request);

        internal void SetAccount(string user, string password)
        {
            User = user;
            Password = password;
        }

        /// <summary>The user and password of a sign-in: the user as given (case aside), the password exactly.</summary>
        protected bool SignsIn(string user, string password) => string.Equals(user, User, StringComparison.OrdinalIgnoreCase) && password == Password;

        /// <summary>A new token (or code) that <see cref="Valid"/> then takes.</summary>
        protected string Issue(string prefix)
        {
            string token = prefix + Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();
            lock (Gate)
                tokens.Add(token);
            return token;
        }

        protected bool Valid(string token)
        {
            lock (Gate)
                return token != null && tokens.Contains(token);
        }

        /// <summary>The authorize page: back to redirect_uri with a new code and the state.</summary>
        protected CloudReply Authorize(CloudRequest request)
        {
            string code = "code-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(6)).ToLowerInvariant();
            lock (Gate)
                codes.Add(code);
            string redirect = request.Arg("redirect_uri");
            string state = request.Arg("state");
            return CloudReply.Redirect(redirect + (redirect.Contains('?') ? "&" : "?") + "code=" + code + (state != null ? "&state=" + Uri.EscapeDataString(state) : ""));
        }

        /// <summary>
        /// The token endpoint (form or JSON body): authorization_code takes a code of <see cref="Authorize"/>, refresh_token
        /// a refresh token it gave, password the account's user and password. Answers access_token, refresh_token and
        /// expires_in, or 400/401 with `error`.
        /// </summary>
        protected CloudReply Token(CloudRequest request, string userField = "username", string passwordField = "password")
        {
            var json = request.Json;
            string Field(string name) => json != null ? (string)json[name] : request.Form(name);
            bool granted;
            switch (Field("grant_type"))
            {
                case "authorization_code":
                    lock (Gate)
                        granted = codes.Remove(Field("code") ?? "");
                    break;
                case "refresh_token":
                    granted = Valid(Field("refresh_token"));
                    break;
                case "password":
                    granted = SignsIn(Field(userField), Field(passwordField));
                    break;
                default:
                    return CloudReply.Json(new JsonObject { ["error"] = "unsupported_grant_type" }, 400);
            }
            if (!granted)
                return CloudReply.Json(new JsonObject { ["error"] = "invalid_grant", ["error_description"] = "Invalid username or password" }, 400);
            return CloudReply.Json(new JsonObject
            {
                ["access_token"] = Issue("at-"),
                ["refresh_token"] = Issue("rt-"),
                ["token_type"] = "Bearer",
                ["expires_in"] = 3600,
            });
        }

        protected static CloudReply Unauthorized(string message = "invalid token") => CloudReply.Json(new JsonObject { ["error"] = message }, 401);
    }
}
