using System;

namespace Com.Tordanex.Okhttp {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.tordanex.okhttp']/interface[@name='CacheKeyProvider']"
	[global::Android.Runtime.Register ("com/tordanex/okhttp/CacheKeyProvider", "", "Com.Tordanex.Okhttp.ICacheKeyProviderInvoker")]
	public interface ICacheKeyProvider : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tordanex.okhttp']/interface[@name='CacheKeyProvider']/method[@name='getCachingKey' and count(parameter)=1 and parameter[1][@type='okhttp3.Request']]"
		[global::Android.Runtime.Register ("getCachingKey", "(Lokhttp3/Request;)Ljava/lang/String;", "GetGetCachingKey_Lokhttp3_Request_Handler:Com.Tordanex.Okhttp.ICacheKeyProviderInvoker, OkHttp.Digest")]
		string GetCachingKey (global::Square.OkHttp3.Request p0);
	}
}
