/*
 * Builds an HttpClient whose requests pass through a TimeoutHandler wrapped around a platform
 * handler that the app manager creates from ClientOptions. Credentials, certificate acceptance,
 * decompression, redirect and timeout settings all come from the options, and the timeout goes to
 * both handlers.
 */
using System.Net;
using System.Net.Http;
using System;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;

internal
    sealed class
    NativeHttpClient : HttpClient
{
    
    public
    NativeHttpClient ()
	: this (new ClientOptions ()) {}
    
    public
    NativeHttpClient (ClientOptions handlerBuilder)
	: base (
		CreateHandler (handlerBuilder.Credentials (), handlerBuilder.AcceptAnyCertificate ()
					  , handlerBuilder.AutomaticDecompression (), handlerBuilder.AllowAutoRedirect (), handlerBuilder.Timeout ()))
	{
		// Disables HttpClient's own 100-second default, so only the handler chain's timeout limits
		// a request.
		base.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
    }

    public static
    HttpMessageHandler CreateHandler (
	    NetworkCredential credentials, bool acceptCertificate, bool autoCompression, bool autoRedirect, TimeSpan timeout)
	{
		// The TimeoutHandler is the outer handler, so it sees each request before the platform
		// handler does.
		var handler = new TimeoutHandler ();
		handler.SetTimeout (timeout);
		handler.InnerHandler = DeviceHub.GetInstance ().GetAppManager ().CreateNativeHttpClientHandler (
					credentials, acceptCertificate, autoCompression, autoRedirect, timeout);
		return handler;
	}
}
