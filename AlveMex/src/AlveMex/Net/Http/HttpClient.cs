/*
 * Two HttpClient subclasses that differ only in the handler they wrap. The parameterless managed
 * client uses a plain HttpClientHandler. The other managed constructor wraps the supplied handler
 * in a TimeoutHandler with a 100-second default. The native client gets a platform handler from
 * the current device's app manager and wraps it in a TimeoutHandler with the caller's timeout.
 */
using System;
using System.Net;
using System.Net.Http;
using AlveMex.Communication;
using System.Threading;

namespace AlveMex.Net.Http
{
    internal class ManagedHttpClient : HttpClient
    {
        public ManagedHttpClient() : base(new HttpClientHandler())
        {
        }

        public ManagedHttpClient(HttpClientHandler handler)
            : base(new TimeoutHandler { DefaultTimeout = TimeSpan.FromSeconds(100), InnerHandler = handler })
        {
        }
    }

    internal class NativeHttpClient : HttpClient
    {
        public static HttpMessageHandler CreateHttpClientHandler(
            System.Net.NetworkCredential networkCredential, bool useCookies, bool allowAutoRedirect, bool ignoreCertificateErrors, TimeSpan timeout)
        {
            return new TimeoutHandler
            {
                DefaultTimeout = timeout,
                InnerHandler = DeviceService.Current.AppManager.CreateNativeHttpClientHandler(networkCredential, useCookies, allowAutoRedirect, ignoreCertificateErrors, timeout)
            };
        }

        public NativeHttpClient() : this(new NativeHttpClientArgs()) { }

        public NativeHttpClient(NetworkCredential credentials)
            : this(new NativeHttpClientArgs() { Credentials = credentials })
        { }

        public NativeHttpClient(NativeHttpClientArgs args)
            : base(CreateHttpClientHandler(args.Credentials, args.UseCookies, args.AllowAutoRedirect, args.IgnoreCertificateErrors, args.Timeout))
        {
            // HttpClient's own timeout is disabled, so the only time limit given here is the one
            // passed to the wrapping TimeoutHandler.
            Timeout = System.Threading.Timeout.InfiniteTimeSpan;
        }
    }
}
