/*
 * Wraps a Java class that implements the OkHttp Authenticator interface and decorates an inner
 * authenticator with a shared dictionary of caching authenticators, optionally keyed by a cache
 * key provider. The constructors pass the inner authenticator's handle directly, but turn the
 * dictionary into a temporary Java map reference and delete it once the Java object exists.
 * Authenticate takes a route and the response that triggered authentication and returns the
 * request that Java produces. A call from Java reaches a managed override through the static
 * callback, and a managed call reaches the Java method through the shared peer-members table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Com.Tordanex.Okhttp.Digest;
using Java.Interop;
using Java.Lang;

namespace Com.Tordanex.Okhttp
{
  /// <summary>
  /// DoNotGenerateAcw means this binds to an existing Java class instead of describing a new one to
  /// create.
  /// </summary>
  [global::Android.Runtime.Register ("com/tordanex/okhttp/CachingAuthenticatorDecorator", DoNotGenerateAcw=true)]
  public class CachingAuthenticatorDecorator : global::Java.Lang.Object, global::Square.OkHttp3.IAuthenticator {
			/// <summary>
			/// JNI class handle from the shared peer-members table; hides the base member through
			/// new.
			/// </summary>
			internal static new IntPtr class_ref {
      get {
        return _members.JniPeerType.PeerReference.Handle;
      }
    }

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
      get {
        return _members;
      }
    }

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override IntPtr ThresholdClass {
      get {
        return _members.JniPeerType.PeerReference.Handle;
      }
    }

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override global::System.Type ThresholdType {
      get {
        return _members.ManagedPeerType;
      }
    }

			/// <summary>
			/// Wraps an existing Java object for the runtime; transfer decides who owns the passed
			/// reference.
			/// </summary>
			protected CachingAuthenticatorDecorator (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Every JNI call in this type looks up its method or constructor through this cached
			/// table for the Java class.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/tordanex/okhttp/CachingAuthenticatorDecorator", typeof (CachingAuthenticatorDecorator));

			/// <summary>
			/// Cached callback delegate, built lazily by the handler getter below.
			/// </summary>
			static Delegate cb_authenticate_Lokhttp3_Route_Lokhttp3_Response_;
#pragma warning disable 0169
			/// <summary>
			/// The Register attribute on Authenticate names this getter; the null check means the
			/// delegate is built only on the first call.
			/// </summary>
			static Delegate GetAuthenticate_Lokhttp3_Route_Lokhttp3_Response_Handler ()
			{
				if (cb_authenticate_Lokhttp3_Route_Lokhttp3_Response_ == null)
					cb_authenticate_Lokhttp3_Route_Lokhttp3_Response_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLL_L (n_Authenticate_Lokhttp3_Route_Lokhttp3_Response_));
				return cb_authenticate_Lokhttp3_Route_Lokhttp3_Response_;
			}

			/// <summary>
			/// Converts the three raw handles into managed objects without taking over the
			/// references. It dispatches to the virtual Authenticate so a subclass override is
			/// used, and returns the resulting request to Java as a new local reference.
			/// </summary>
			static IntPtr n_Authenticate_Lokhttp3_Route_Lokhttp3_Response_ (IntPtr jnienv, IntPtr native__this, IntPtr native_route, IntPtr native_response)
			{
				global::Com.Tordanex.Okhttp.CachingAuthenticatorDecorator __this = global::Java.Lang.Object.GetObject<global::Com.Tordanex.Okhttp.CachingAuthenticatorDecorator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Square.OkHttp3.Route? route = global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Route> (native_route, JniHandleOwnership.DoNotTransfer);
				global::Square.OkHttp3.Response? response = global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Response> (native_response, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Authenticate (route, response));
			}
#pragma warning restore 0169

			/// <summary>
			/// The Java signature takes a Route and a Response and returns a Request; renaming or
			/// reordering here breaks the match with the Java method.
			/// </summary>
			[global::Android.Runtime.Register ("authenticate", "(Lokhttp3/Route;Lokhttp3/Response;)Lokhttp3/Request;", "GetAuthenticate_Lokhttp3_Route_Lokhttp3_Response_Handler")]
			public unsafe virtual global::Square.OkHttp3.Request? Authenticate (global::Square.OkHttp3.Route? route, global::Square.OkHttp3.Response? response)
			{
				// Each null argument is sent to Java as a null reference, and both wrappers are
				// kept alive in the finally block until the Java call has returned.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					__args [0] = new JniArgumentValue (route == null ? IntPtr.Zero : ((global::Java.Lang.Object) route).Handle);
					__args [1] = new JniArgumentValue (response == null ? IntPtr.Zero : ((global::Java.Lang.Object) response).Handle);
					// For a managed subclass this reaches the Java implementation non-virtually,
					// so an override calling base.Authenticate does not recurse.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("authenticate.(Lokhttp3/Route;Lokhttp3/Response;)Lokhttp3/Request;", this, __args);
					// The returned local reference passes to the new wrapper through
					// TransferLocalRef.
					return global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Request> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
					GC.KeepAlive (route);
					GC.KeepAlive (response);
				}
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tordanex.okhttp']/class[@name='CachingAuthenticatorDecorator']/constructor[@name='CachingAuthenticatorDecorator' and count(parameter)=2 and parameter[1][@type='okhttp3.Authenticator'] and parameter[2][@type='java.util.Map&lt;java.lang.String, com.tordanex.okhttp.digest.CachingAuthenticator&gt;']]"
			[global::Android.Runtime.Register (".ctor", "(Lokhttp3/Authenticator;Ljava/util/Map;)V", "")]
			public unsafe CachingAuthenticatorDecorator (global::Square.OkHttp3.IAuthenticator innerAuthenticator, global::System.Collections.Generic.IDictionary<string, global::Com.Tordanex.Okhttp.Digest.ICachingAuthenticator> authCache) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Skips Java object creation when a peer already exists, such as when the runtime
				// activates this wrapper for a Java-created object.
				if (Handle != IntPtr.Zero)
					return;

				// Local map reference, deleted in the finally block after the Java constructor has
				// run.
				IntPtr native_authCache = JavaDictionary<string, global::Com.Tordanex.Okhttp.Digest.ICachingAuthenticator>.ToLocalJniHandle (authCache);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					// Argument order matches the Java signature: authenticator first, then the
					// map.
					__args [0] = new JniArgumentValue (innerAuthenticator == null ? IntPtr.Zero : ((global::Java.Lang.Object) innerAuthenticator).Handle);
					__args [1] = new JniArgumentValue (native_authCache);
					// Allocate the Java object for the runtime type, bind the handle to this
					// wrapper, then run the Java constructor, in that order.
					var __r = _members.InstanceMethods.StartCreateInstance ("(Lokhttp3/Authenticator;Ljava/util/Map;)V", GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Lokhttp3/Authenticator;Ljava/util/Map;)V", this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_authCache);
					GC.KeepAlive (innerAuthenticator);
					GC.KeepAlive (authCache);
				}
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tordanex.okhttp']/class[@name='CachingAuthenticatorDecorator']/constructor[@name='CachingAuthenticatorDecorator' and count(parameter)=3 and parameter[1][@type='okhttp3.Authenticator'] and parameter[2][@type='java.util.Map&lt;java.lang.String, com.tordanex.okhttp.digest.CachingAuthenticator&gt;'] and parameter[3][@type='com.tordanex.okhttp.CacheKeyProvider']]"
			[global::Android.Runtime.Register (".ctor", "(Lokhttp3/Authenticator;Ljava/util/Map;Lcom/tordanex/okhttp/CacheKeyProvider;)V", "")]
			public unsafe CachingAuthenticatorDecorator (global::Square.OkHttp3.IAuthenticator innerAuthenticator, global::System.Collections.Generic.IDictionary<string, global::Com.Tordanex.Okhttp.Digest.ICachingAuthenticator> authCache, global::Com.Tordanex.Okhttp.ICacheKeyProvider? cacheKeyProvider) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// As in the two-argument constructor, an existing peer means nothing more is
				// created.
				if (Handle != IntPtr.Zero)
					return;

				IntPtr native_authCache = JavaDictionary<string, global::Com.Tordanex.Okhttp.Digest.ICachingAuthenticator>.ToLocalJniHandle (authCache);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [3];
					__args [0] = new JniArgumentValue (innerAuthenticator == null ? IntPtr.Zero : ((global::Java.Lang.Object) innerAuthenticator).Handle);
					__args [1] = new JniArgumentValue (native_authCache);
					// A null cacheKeyProvider is passed as a Java null; the third slot matches the
					// third parameter of the JNI signature.
					__args [2] = new JniArgumentValue (cacheKeyProvider == null ? IntPtr.Zero : ((global::Java.Lang.Object) cacheKeyProvider).Handle);
					var __r = _members.InstanceMethods.StartCreateInstance ("(Lokhttp3/Authenticator;Ljava/util/Map;Lcom/tordanex/okhttp/CacheKeyProvider;)V", GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Lokhttp3/Authenticator;Ljava/util/Map;Lcom/tordanex/okhttp/CacheKeyProvider;)V", this, __args);
				} finally {
					// The map reference is the only one created here, so it is the only one
					// deleted. The three managed arguments stay reachable until the Java
					// constructor has finished with their handles.
					JNIEnv.DeleteLocalRef (native_authCache);
					GC.KeepAlive (innerAuthenticator);
					GC.KeepAlive (authCache);
					GC.KeepAlive (cacheKeyProvider);
				}
			}

	}
}
