using Square.OkHttp3;

namespace Com.Tordanex.Okhttp.Digest {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.tordanex.okhttp.digest']/interface[@name='CachingAuthenticator']"
	[global::Android.Runtime.Register ("com/tordanex/okhttp/digest/CachingAuthenticator", "", "Com.Tordanex.Okhttp.Digest.ICachingAuthenticatorInvoker")]
	public interface ICachingAuthenticator : global::Square.OkHttp3.IAuthenticator, global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tordanex.okhttp.digest']/interface[@name='CachingAuthenticator']/method[@name='authenticateWithState' and count(parameter)=2 and parameter[1][@type='okhttp3.Route'] and parameter[2][@type='okhttp3.Request']]"
		[global::Android.Runtime.Register ("authenticateWithState", "(Lokhttp3/Route;Lokhttp3/Request;)Lokhttp3/Request;", "GetAuthenticateWithState_Lokhttp3_Route_Lokhttp3_Request_Handler:Com.Tordanex.Okhttp.Digest.ICachingAuthenticatorInvoker, OkHttp.Digest")]
		global::Square.OkHttp3.Request AuthenticateWithState (global::Square.OkHttp3.Route p0, global::Square.OkHttp3.Request p1);
	}}
