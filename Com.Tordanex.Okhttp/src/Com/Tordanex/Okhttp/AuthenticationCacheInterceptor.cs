/*
 * Lets managed code build and use a Java OkHttp interceptor over JNI, from a string-keyed
 * dictionary of caching authenticators and an optional cache key provider. Each constructor turns
 * the dictionary into a Java map local reference and creates the Java object in three steps:
 * start, bind the handle, finish. It then releases the temporary reference. Intercept works in
 * both directions. A managed call is forwarded to the Java intercept method. A call from Java
 * comes in through the static native callback, which finds the managed wrapper and calls
 * Intercept, so a managed override runs. All JNI lookups go through one static peer-members table
 * keyed by the Java class name.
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
  /// Maps this type to the named Java class; DoNotGenerateAcw marks it as a wrapper over an
  /// existing Java class, so no new Java class is made for it.
  /// </summary>
  [global::Android.Runtime.Register ("com/tordanex/okhttp/AuthenticationCacheInterceptor", DoNotGenerateAcw=true)]
  public class AuthenticationCacheInterceptor : global::Java.Lang.Object, global::Square.OkHttp3.IInterceptor {
			/// <summary>
			/// JNI class handle, taken from the shared peer-members table; the new modifier hides
			/// the base class member of the same name.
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
			/// Used by the runtime to wrap a Java object that already exists; transfer says whether
			/// this wrapper takes over the given reference or leaves it with the caller.
			/// </summary>
			protected AuthenticationCacheInterceptor (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Holds cached method and constructor lookups for the Java class. Every invocation in
			/// this type goes through it, and its managed peer type tells a plain wrapper apart
			/// from a managed subclass.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/tordanex/okhttp/AuthenticationCacheInterceptor", typeof (AuthenticationCacheInterceptor));

			/// <summary>
			/// Delegate for the Java-to-managed callback; it is created on first request and reused
			/// after that.
			/// </summary>
			static Delegate cb_intercept_Lokhttp3_Interceptor_Chain_;
#pragma warning disable 0169
			/// <summary>
			/// The Register attribute on Intercept names this method. The runtime calls it when it
			/// registers native methods for a managed subclass, and the null check hands back the
			/// same delegate on later calls.
			/// </summary>
			static Delegate GetIntercept_Lokhttp3_Interceptor_Chain_Handler ()
			{
				if (cb_intercept_Lokhttp3_Interceptor_Chain_ == null)
					cb_intercept_Lokhttp3_Interceptor_Chain_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_L (n_Intercept_Lokhttp3_Interceptor_Chain_));
				return cb_intercept_Lokhttp3_Interceptor_Chain_;
			}

			/// <summary>
			/// Runs when Java calls intercept on an object backed by managed code. It looks up
			/// wrappers for the receiver and the chain without taking over their references, calls
			/// the virtual Intercept so any override runs, and returns the result to Java as a new
			/// local reference.
			/// </summary>
			static IntPtr n_Intercept_Lokhttp3_Interceptor_Chain_ (IntPtr jnienv, IntPtr native__this, IntPtr native_chain)
			{
				global::Com.Tordanex.Okhttp.AuthenticationCacheInterceptor __this = global::Java.Lang.Object.GetObject<global::Com.Tordanex.Okhttp.AuthenticationCacheInterceptor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Square.OkHttp3.IInterceptorChain? chain = global::Java.Lang.Object.GetObject<global::Square.OkHttp3.IInterceptorChain> (native_chain, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Intercept (chain));
			}
#pragma warning restore 0169

			/// <summary>
			/// The JNI name and signature must match the Java method exactly, or the lookup and the
			/// callback registration fail.
			/// </summary>
			[global::Android.Runtime.Register ("intercept", "(Lokhttp3/Interceptor$Chain;)Lokhttp3/Response;", "GetIntercept_Lokhttp3_Interceptor_Chain_Handler")]
			public unsafe virtual global::Square.OkHttp3.Response? Intercept (global::Square.OkHttp3.IInterceptorChain? chain)
			{
				// A null chain is sent to Java as a null reference; the finally block keeps the
				// chain wrapper alive until the Java call returns, so its handle is not released
				// while Java still uses it.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (chain == null ? IntPtr.Zero : ((global::Java.Lang.Object) chain).Handle);
					// When this object is a managed subclass, the Java class's own method is
					// called non-virtually, so an override that calls base.Intercept does not loop
					// back into itself.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("intercept.(Lokhttp3/Interceptor$Chain;)Lokhttp3/Response;", this, __args);
					// TransferLocalRef gives the returned local reference to the wrapper, which
					// then owns and frees it.
					return global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Response> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
					GC.KeepAlive (chain);
				}
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tordanex.okhttp']/class[@name='AuthenticationCacheInterceptor']/constructor[@name='AuthenticationCacheInterceptor' and count(parameter)=1 and parameter[1][@type='java.util.Map&lt;java.lang.String, com.tordanex.okhttp.digest.CachingAuthenticator&gt;']]"
			[global::Android.Runtime.Register (".ctor", "(Ljava/util/Map;)V", "")]
			public unsafe AuthenticationCacheInterceptor (global::System.Collections.Generic.IDictionary<string, global::Com.Tordanex.Okhttp.Digest.ICachingAuthenticator> authCache) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// If a Java peer already exists, for example because the runtime built this object
				// when Java created it, the constructor stops here and does not make a second one.
				if (Handle != IntPtr.Zero)
					return;

				// The map reference made here is a local JNI reference, and the finally block
				// deletes it whether or not construction succeeds.
				IntPtr native_authCache = JavaDictionary<string, global::Com.Tordanex.Okhttp.Digest.ICachingAuthenticator>.ToLocalJniHandle (authCache);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_authCache);
					// StartCreateInstance allocates the Java object for the actual runtime type.
					// SetHandle binds it to this wrapper, and FinishCreateInstance runs the Java
					// constructor. Binding before the constructor runs lets any callback during
					// Java construction find this wrapper.
					var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/util/Map;)V", GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Ljava/util/Map;)V", this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_authCache);
					GC.KeepAlive (authCache);
				}
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tordanex.okhttp']/class[@name='AuthenticationCacheInterceptor']/constructor[@name='AuthenticationCacheInterceptor' and count(parameter)=2 and parameter[1][@type='java.util.Map&lt;java.lang.String, com.tordanex.okhttp.digest.CachingAuthenticator&gt;'] and parameter[2][@type='com.tordanex.okhttp.CacheKeyProvider']]"
			[global::Android.Runtime.Register (".ctor", "(Ljava/util/Map;Lcom/tordanex/okhttp/CacheKeyProvider;)V", "")]
			public unsafe AuthenticationCacheInterceptor (global::System.Collections.Generic.IDictionary<string, global::Com.Tordanex.Okhttp.Digest.ICachingAuthenticator> authCache, global::Com.Tordanex.Okhttp.ICacheKeyProvider? cacheKeyProvider) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				IntPtr native_authCache = JavaDictionary<string, global::Com.Tordanex.Okhttp.Digest.ICachingAuthenticator>.ToLocalJniHandle (authCache);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					__args [0] = new JniArgumentValue (native_authCache);
					// A null cacheKeyProvider is sent to the Java constructor as a null reference.
					__args [1] = new JniArgumentValue (cacheKeyProvider == null ? IntPtr.Zero : ((global::Java.Lang.Object) cacheKeyProvider).Handle);
					var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/util/Map;Lcom/tordanex/okhttp/CacheKeyProvider;)V", GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Ljava/util/Map;Lcom/tordanex/okhttp/CacheKeyProvider;)V", this, __args);
				} finally {
					JNIEnv.DeleteLocalRef (native_authCache);
					GC.KeepAlive (authCache);
					GC.KeepAlive (cacheKeyProvider);
				}
			}

	}
}
