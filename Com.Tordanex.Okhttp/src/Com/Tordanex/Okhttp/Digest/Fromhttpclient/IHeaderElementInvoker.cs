/*
 * Declares the managed view of a Java header element: a name, a value, and a set of name-value
 * parameters that can be read by position, by name, or all together as an array. Each member's
 * Register attribute gives the Java method name and JNI signature, plus the getter in
 * IHeaderElementInvoker from the OkHttp.Digest assembly that the runtime uses to bind it. That
 * invoker class wraps any Java object returned as this interface. Parameters come back as
 * INameValuePair, so callers read their names and values through that interface's own bindings.
 */
using System;

namespace Com.Tordanex.Okhttp.Digest.Fromhttpclient {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.tordanex.okhttp.digest.fromhttpclient']/interface[@name='HeaderElement']"
	[global::Android.Runtime.Register ("com/tordanex/okhttp/digest/fromhttpclient/HeaderElement", "", "Com.Tordanex.Okhttp.Digest.Fromhttpclient.IHeaderElementInvoker")]
	public interface IHeaderElement : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {


		/// <summary>
		/// Bound to the Java getName method; the java.lang.String it returns arrives as a C#
		/// string.
		/// </summary>
		string Name {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.tordanex.okhttp.digest.fromhttpclient']/interface[@name='HeaderElement']/method[@name='getName' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getName", "()Ljava/lang/String;", "GetGetNameHandler:Com.Tordanex.Okhttp.Digest.Fromhttpclient.IHeaderElementInvoker, OkHttp.Digest")] get;
		}

		int ParameterCount {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.tordanex.okhttp.digest.fromhttpclient']/interface[@name='HeaderElement']/method[@name='getParameterCount' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getParameterCount", "()I", "GetGetParameterCountHandler:Com.Tordanex.Okhttp.Digest.Fromhttpclient.IHeaderElementInvoker, OkHttp.Digest")] get;
		}

		/// <summary>
		/// Bound to the Java getValue method and marshalled the same way as Name.
		/// </summary>
		string Value {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.tordanex.okhttp.digest.fromhttpclient']/interface[@name='HeaderElement']/method[@name='getValue' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getValue", "()Ljava/lang/String;", "GetGetValueHandler:Com.Tordanex.Okhttp.Digest.Fromhttpclient.IHeaderElementInvoker, OkHttp.Digest")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tordanex.okhttp.digest.fromhttpclient']/interface[@name='HeaderElement']/method[@name='getParameter' and count(parameter)=1 and parameter[1][@type='int']]"
		[global::Android.Runtime.Register ("getParameter", "(I)Lcom/tordanex/okhttp/digest/fromhttpclient/NameValuePair;", "GetGetParameter_IHandler:Com.Tordanex.Okhttp.Digest.Fromhttpclient.IHeaderElementInvoker, OkHttp.Digest")]
		INameValuePair GetParameter (int p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tordanex.okhttp.digest.fromhttpclient']/interface[@name='HeaderElement']/method[@name='getParameterByName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("getParameterByName", "(Ljava/lang/String;)Lcom/tordanex/okhttp/digest/fromhttpclient/NameValuePair;", "GetGetParameterByName_Ljava_lang_String_Handler:Com.Tordanex.Okhttp.Digest.Fromhttpclient.IHeaderElementInvoker, OkHttp.Digest")]
		INameValuePair GetParameterByName (string p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tordanex.okhttp.digest.fromhttpclient']/interface[@name='HeaderElement']/method[@name='getParameters' and count(parameter)=0]"
		[global::Android.Runtime.Register ("getParameters", "()[Lcom/tordanex/okhttp/digest/fromhttpclient/NameValuePair;", "GetGetParametersHandler:Com.Tordanex.Okhttp.Digest.Fromhttpclient.IHeaderElementInvoker, OkHttp.Digest")]
		INameValuePair[] GetParameters ();
	}
}
