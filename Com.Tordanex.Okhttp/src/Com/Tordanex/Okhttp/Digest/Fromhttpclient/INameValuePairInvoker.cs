/*
 * Declares the managed view of a Java name-value pair, the type returned for each header element
 * parameter. It exposes read-only Name and Value strings that the runtime binds through
 * INameValuePairInvoker.
 */
using System;

namespace Com.Tordanex.Okhttp.Digest.Fromhttpclient {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.tordanex.okhttp.digest.fromhttpclient']/interface[@name='NameValuePair']"
	[global::Android.Runtime.Register ("com/tordanex/okhttp/digest/fromhttpclient/NameValuePair", "", "Com.Tordanex.Okhttp.Digest.Fromhttpclient.INameValuePairInvoker")]
	public interface INameValuePair : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {
		/// <summary>
		/// Bound to getName with the signature ()Ljava/lang/String;, so the Java string arrives as
		/// a C# string.
		/// </summary>
		string Name {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.tordanex.okhttp.digest.fromhttpclient']/interface[@name='NameValuePair']/method[@name='getName' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getName", "()Ljava/lang/String;", "GetGetNameHandler:Com.Tordanex.Okhttp.Digest.Fromhttpclient.INameValuePairInvoker, OkHttp.Digest")] get;
		}

		/// <summary>
		/// Bound to getValue and marshalled the same way as Name.
		/// </summary>
		string Value {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.tordanex.okhttp.digest.fromhttpclient']/interface[@name='NameValuePair']/method[@name='getValue' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getValue", "()Ljava/lang/String;", "GetGetValueHandler:Com.Tordanex.Okhttp.Digest.Fromhttpclient.INameValuePairInvoker, OkHttp.Digest")] get;
		}
	}
}
