/*
 * HttpClientHandler that sends HttpClient requests through OkHttp. The constructor derives a
 * per-handler OkHttpClient from one shared static client and adds an optional per-host cookie jar,
 * a redirect policy, basic and digest authentication with a shared credential store, certificate
 * settings and a connect timeout. SendAsync turns an HttpRequestMessage into an OkHttp Request
 * (method, body, headers, optional no-cache control), runs it, maps OkHttp cancellation to
 * OperationCanceledException, and returns an HttpResponseMessage whose content streams the OkHttp
 * body through OkHttpStream.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Com.Tordanex.Okhttp;
using Com.Tordanex.Okhttp.Basic;
using Com.Tordanex.Okhttp.Digest;
using Javax.Net.Ssl;
using Square.OkHttp3;
using Java.Util.Concurrent;
using Java.Util.Concurrent.Atomic;
using Android.Runtime;
using Cookie = Square.OkHttp3.Cookie;
using Credentials = Com.Tordanex.Okhttp.Digest.Credentials;

namespace ModernHttpClient
{
    public class OkHttpClientHandler : HttpClientHandler
    {
        public bool DisableCaching { get; set; }

        class TrustAllManager : Java.Lang.Object, IX509TrustManager
        {
            public void CheckClientTrusted(Java.Security.Cert.X509Certificate[] chain, string authType)
            {
            }

            public void CheckServerTrusted(Java.Security.Cert.X509Certificate[] chain, string authType)
            {
            }

            public Java.Security.Cert.X509Certificate[] GetAcceptedIssuers()
            {
                return new Java.Security.Cert.X509Certificate[0];
            }
        }
        /// <summary>
        /// Cookies are keyed by host only, and saving assigns the response's list outright, so a
        /// later response for the same host replaces earlier cookies instead of merging with them.
        /// </summary>
        class SimpleCookieJar : Java.Lang.Object, ICookieJar
        {
            private ConcurrentDictionary<string, IList<Cookie>> cookieStore = new ConcurrentDictionary<string, IList<Cookie>>();
            public IList<Cookie> LoadForRequest(HttpUrl p0)
            {
                var host = p0.Host();
                IList<Cookie> cookies;
                if (cookieStore.TryGetValue(host, out cookies))
                    return cookies;
                // Unknown hosts get a new empty list, so OkHttp never receives null.
                return new List<Cookie>();
            }

            public void SaveFromResponse(HttpUrl p0, IList<Cookie> p1)
            {
                var host = p0.Host();
                cookieStore[host] = p1;
            }
        }

        /// <summary>
        /// Each handler starts from NewBuilder on this client, so all handlers share the connection
        /// pool and dispatcher OkHttp keeps across clients built that way.
        /// </summary>
        private static readonly OkHttpClient sharedClient = new OkHttpClient.Builder().Build();
        private readonly OkHttpClient client;
        private readonly CacheControl noCacheCacheControl;

        public OkHttpClientHandler(NetworkCredential networkCredential, bool useCookies, bool allowAutoRedirect, bool ignoreCertificateErrors, TimeSpan timeout)
        {
            var builder = sharedClient.NewBuilder();
            if (useCookies)
            {
                builder.CookieJar(new SimpleCookieJar());
            }

            builder
                .FollowRedirects(allowAutoRedirect)
                .FollowSslRedirects(allowAutoRedirect);

            if (networkCredential != null)
            {
                // The same dictionary goes to both the caching decorator and the interceptor, so
                // an authenticator stored after one challenge can be reused on later requests.
                var credentialStore = new Dictionary<String, ICachingAuthenticator>();
                var credentials = new Credentials(networkCredential.UserName, networkCredential.Password);
                var basicAuthenticator = new BasicAuthenticator(credentials);
                var digestAuthenticator = new DigestAuthenticator(credentials);

                // The dispatcher chooses an authenticator by the server's challenge scheme, digest
                // or basic.
                var dispatchingAuthenticator = new DispatchingAuthenticator.Builder()
                  .With("digest", digestAuthenticator)
                  .With("basic", basicAuthenticator)
                  .Build();

                builder
                   .Authenticator(new CachingAuthenticatorDecorator(dispatchingAuthenticator, credentialStore))
                   .AddInterceptor(new AuthenticationCacheInterceptor(credentialStore));
            }

            if (ignoreCertificateErrors)
            {
                var trustAll = new TrustAllManager();
                var sslContext = SSLContext.GetInstance("SSL");
                sslContext.Init(null, new ITrustManager[] { trustAll }, new Java.Security.SecureRandom());
                builder.SslSocketFactory(sslContext.SocketFactory, trustAll);

                builder.HostnameVerifier(new Func<string, ISSLSession, bool>((x, y) => true));
            }

            // OkHttp reads 0 as no timeout, so InfiniteTimeSpan maps to 0; other values are cut to
            // whole milliseconds, for example 1.5 seconds becomes 1500.
            if (timeout == Timeout.InfiniteTimeSpan)
            {
                builder.ConnectTimeout(0, Java.Util.Concurrent.TimeUnit.Milliseconds);
            }
            else
            {
                var milliseconds = (long)timeout.TotalMilliseconds;
                builder.ConnectTimeout(milliseconds, Java.Util.Concurrent.TimeUnit.Milliseconds);
            }

            // Read and write timeouts are always 0, so only connecting is bounded by the timeout
            // argument.
            builder.ReadTimeout(0, Java.Util.Concurrent.TimeUnit.Milliseconds);
            builder.WriteTimeout(0, Java.Util.Concurrent.TimeUnit.Milliseconds);
            
            client = builder.Build();
            // Built once and attached to every request while DisableCaching is set.
            noCacheCacheControl = new CacheControl.Builder().NoCache().Build();
        }

        /// <summary>
        /// User-Agent values are joined with a space and all other headers with a comma, so
        /// ["App/1.0", "(Android)"] becomes "App/1.0 (Android)".
        /// </summary>
        private readonly Dictionary<string, string> headerSeparators = new Dictionary<string, string>() { { "User-Agent", " " } };

        string getHeaderSeparator(string name)
        {
            if (headerSeparators.ContainsKey(name))
            {
                return headerSeparators[name];
            }
            return ",";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                client.Dispose();
            }
            base.Dispose(disposing);
        }

        protected async override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var javaUri = request.RequestUri.AbsoluteUri;
            var url = new Java.Net.URL(javaUri);
            RequestBody requestBody = null;
            if (request.Content != null)
            {
                // The whole request body is read into memory before the OkHttp request is built.
                var content = await request.Content.ReadAsByteArrayAsync().ConfigureAwait(false);

                var contentType = "text/plain";
                if (request.Content.Headers.ContentType != null)
                {
                    // All Content-Type values are joined with spaces into one string for
                    // MediaType.Parse.
                    contentType = String.Join(" ", request.Content.Headers.GetValues("Content-Type"));
                }
                // We use MediaType.Parse here because the string is already verified as not null
                // and a null MediaType will NPE out on us.
                requestBody =
                  RequestBody.Create(MediaType.Parse(contentType),
                               content);
            }
            if (request.Content == null)
            {
                // OkHttp rejects POST and PUT without a body, so bodiless requests of these
                // methods get an empty one.
                if (HttpMethod.Post.Equals(request.Method) ||
                    HttpMethod.Put.Equals(request.Method) ||
                    HttpMethod.Delete.Equals(request.Method))
                {
                    requestBody =
                      RequestBody.Create(null, new byte[0]);
                }
            }


            var builder = new Request.Builder().Method(request.Method.Method.ToUpperInvariant(), requestBody).Url(url);
            if (DisableCaching)
            {
                builder.CacheControl(noCacheCacheControl);
            }
            // Request headers and content headers are sent together, so Content-Type goes out as a
            // header as well as on the body.
            var keyValuePairs = request.Headers.Union(request.Content == null ? Enumerable.Empty<KeyValuePair<string, IEnumerable<string>>>() : request.Content.Headers);
            foreach (var kvp in keyValuePairs)
                builder.AddHeader(kvp.Key, String.Join(getHeaderSeparator(kvp.Key), kvp.Value));

            // An already cancelled token fails here, before any call is created.
            cancellationToken.ThrowIfCancellationRequested();

            var call = client.NewCall(builder.Build());

            // Cancelling the token cancels the OkHttp call from a thread pool task.
            cancellationToken.Register(() => Task.Run(() => call.Cancel()));

            Response response = null;

            try
            {
                response = await call.ExecuteAsync().ConfigureAwait(false);
                // RequestUri is set to the URL of the request that produced the response, which
                // after redirects is the final one.
                request.RequestUri = new Uri(response.Request().Url().ToString());
            }
            catch (Java.IO.IOException ex)
            {
                // OkHttp reports a cancelled call as an IOException whose message contains
                // "canceled"; that case is rethrown as OperationCanceledException and every other
                // IOException as is.
                if (ex.Message.ToLowerInvariant().Contains("canceled"))
                {
                    throw new OperationCanceledException();
                }
                throw;
            }

            var body = response.Body();

            // Checked again after the response arrives, since cancellation may have come during
            // the call.
            cancellationToken.ThrowIfCancellationRequested();

            var ret = new HttpResponseMessage((HttpStatusCode)response.Code())
            {
                RequestMessage = request,
                ReasonPhrase = response.Message(),
            };

            if (body != null)
            {
                // The body is streamed, not buffered; disposing the content closes the OkHttp body
                // through OkHttpStream.
                var content = new StreamContent(new OkHttpStream(body));
                ret.Content = content;
            }
            else
            {
                ret.Content = new ByteArrayContent(new byte[0]);
            }

            var respHeaders = response.Headers();
            // Each header is offered to both collections; TryAddWithoutValidation returns false
            // for headers a collection does not allow, so Content-Type ends up on the content and
            // general response headers on the message.
            foreach (var k in respHeaders.Names())
            {
                ret.Headers.TryAddWithoutValidation(k, respHeaders.Values(k));
                ret.Content.Headers.TryAddWithoutValidation(k, respHeaders.Values(k));
            }


            return ret;
        }
    }

}
