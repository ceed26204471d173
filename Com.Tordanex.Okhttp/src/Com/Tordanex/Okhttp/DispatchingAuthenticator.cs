/*
 * Wraps a Java authenticator that implements the caching authenticator interface, together with
 * its nested Builder. The Builder pairs scheme names with OkHttp authenticators through chained
 * With calls, and Build returns a DispatchingAuthenticator. The authenticator offers Authenticate,
 * which takes a route and a response, and AuthenticateWithState, which takes a route and a
 * request. Both return a request from Java. Each of the two has a lazily built callback delegate
 * and a static native entry point, so Java can reach a managed override as well as the other way
 * round. Builder members register no callbacks, so they only call into Java.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using Android.Runtime;
using Com.Tordanex.Okhttp.Digest;
using Java.Interop;
using Java.Lang;

namespace Com.Tordanex.Okhttp
{
  /// <summary>
  /// Binds to an existing Java class, which implements the caching authenticator interface;
  /// DoNotGenerateAcw means no new Java class is described for it.
  /// </summary>
  [global::Android.Runtime.Register ("com/tordanex/okhttp/DispatchingAuthenticator", DoNotGenerateAcw=true)]
  public class DispatchingAuthenticator : global::Java.Lang.Object, global::Com.Tordanex.Okhttp.Digest.ICachingAuthenticator {
			/// <summary>
			/// JNI class handle taken from this type's peer-members table.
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
			/// Lets the runtime wrap an existing Java object, such as the one the Builder's build
			/// method returns.
			/// </summary>
			protected DispatchingAuthenticator (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Cached lookups for the outer Java class only; the nested Builder keeps its own table
			/// for the Builder class name.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/tordanex/okhttp/DispatchingAuthenticator", typeof (DispatchingAuthenticator));

			/// <summary>
			/// Callback delegate for authenticate, stored separately from the one for
			/// authenticateWithState.
			/// </summary>
			static Delegate cb_authenticate_Lokhttp3_Route_Lokhttp3_Response_;
#pragma warning disable 0169
			/// <summary>
			/// The Register attribute on Authenticate names this getter, and the delegate is built
			/// once and then reused.
			/// </summary>
			static Delegate GetAuthenticate_Lokhttp3_Route_Lokhttp3_Response_Handler ()
			{
				if (cb_authenticate_Lokhttp3_Route_Lokhttp3_Response_ == null)
					cb_authenticate_Lokhttp3_Route_Lokhttp3_Response_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLL_L (n_Authenticate_Lokhttp3_Route_Lokhttp3_Response_));
				return cb_authenticate_Lokhttp3_Route_Lokhttp3_Response_;
			}

			/// <summary>
			/// Java-to-managed entry for authenticate. It wraps the route and response without
			/// taking ownership, calls the virtual Authenticate, and returns the request as a new
			/// local reference.
			/// </summary>
			static IntPtr n_Authenticate_Lokhttp3_Route_Lokhttp3_Response_ (IntPtr jnienv, IntPtr native__this, IntPtr native_route, IntPtr native_response)
			{
				global::Com.Tordanex.Okhttp.DispatchingAuthenticator __this = global::Java.Lang.Object.GetObject<global::Com.Tordanex.Okhttp.DispatchingAuthenticator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Square.OkHttp3.Route? route = global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Route> (native_route, JniHandleOwnership.DoNotTransfer);
				global::Square.OkHttp3.Response? response = global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Response> (native_response, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Authenticate (route, response));
			}
#pragma warning restore 0169

			/// <summary>
			/// Must match the Java signature so the lookup finds the method and the connector
			/// registers the callback.
			/// </summary>
			[global::Android.Runtime.Register ("authenticate", "(Lokhttp3/Route;Lokhttp3/Response;)Lokhttp3/Request;", "GetAuthenticate_Lokhttp3_Route_Lokhttp3_Response_Handler")]
			public unsafe virtual global::Square.OkHttp3.Request? Authenticate (global::Square.OkHttp3.Route? route, global::Square.OkHttp3.Response? response)
			{
				// Null route or response arrive in Java as null references, and both wrappers stay
				// reachable until the call returns.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					__args [0] = new JniArgumentValue (route == null ? IntPtr.Zero : ((global::Java.Lang.Object) route).Handle);
					__args [1] = new JniArgumentValue (response == null ? IntPtr.Zero : ((global::Java.Lang.Object) response).Handle);
					// For a managed subclass the Java implementation is called non-virtually,
					// which keeps base.Authenticate from re-entering the override.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("authenticate.(Lokhttp3/Route;Lokhttp3/Response;)Lokhttp3/Request;", this, __args);
					return global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Request> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
					GC.KeepAlive (route);
					GC.KeepAlive (response);
				}
			}

			/// <summary>
			/// Callback delegate for authenticateWithState, which takes a Request where
			/// authenticate takes a Response.
			/// </summary>
			static Delegate cb_authenticateWithState_Lokhttp3_Route_Lokhttp3_Request_;
#pragma warning disable 0169
			/// <summary>
			/// Named by the Register attribute on AuthenticateWithState; it builds the delegate on
			/// first use.
			/// </summary>
			static Delegate GetAuthenticateWithState_Lokhttp3_Route_Lokhttp3_Request_Handler ()
			{
				if (cb_authenticateWithState_Lokhttp3_Route_Lokhttp3_Request_ == null)
					cb_authenticateWithState_Lokhttp3_Route_Lokhttp3_Request_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLL_L (n_AuthenticateWithState_Lokhttp3_Route_Lokhttp3_Request_));
				return cb_authenticateWithState_Lokhttp3_Route_Lokhttp3_Request_;
			}

			/// <summary>
			/// Java-to-managed entry for authenticateWithState. It wraps the route and request
			/// without taking their references, calls the virtual method, and hands the result back
			/// as a local reference.
			/// </summary>
			static IntPtr n_AuthenticateWithState_Lokhttp3_Route_Lokhttp3_Request_ (IntPtr jnienv, IntPtr native__this, IntPtr native_route, IntPtr native_request)
			{
				global::Com.Tordanex.Okhttp.DispatchingAuthenticator __this = global::Java.Lang.Object.GetObject<global::Com.Tordanex.Okhttp.DispatchingAuthenticator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Square.OkHttp3.Route? route = global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Route> (native_route, JniHandleOwnership.DoNotTransfer);
				global::Square.OkHttp3.Request? request = global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Request> (native_request, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.AuthenticateWithState (route, request));
			}
#pragma warning restore 0169

			/// <summary>
			/// The second parameter is a Request here, which the JNI signature reflects; mixing the
			/// two method signatures would bind the wrong Java method.
			/// </summary>
			[global::Android.Runtime.Register ("authenticateWithState", "(Lokhttp3/Route;Lokhttp3/Request;)Lokhttp3/Request;", "GetAuthenticateWithState_Lokhttp3_Route_Lokhttp3_Request_Handler")]
			public unsafe virtual global::Square.OkHttp3.Request? AuthenticateWithState (global::Square.OkHttp3.Route? route, global::Square.OkHttp3.Request? request)
			{
				// Same argument handling as Authenticate: nulls become Java nulls, and the
				// wrappers are kept alive in the finally block.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					__args [0] = new JniArgumentValue (route == null ? IntPtr.Zero : ((global::Java.Lang.Object) route).Handle);
					__args [1] = new JniArgumentValue (request == null ? IntPtr.Zero : ((global::Java.Lang.Object) request).Handle);
					// The lookup key joins the method name and signature, so it has to match the
					// Register attribute above.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("authenticateWithState.(Lokhttp3/Route;Lokhttp3/Request;)Lokhttp3/Request;", this, __args);
					return global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Request> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
					GC.KeepAlive (route);
					GC.KeepAlive (request);
				}
			}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.tordanex.okhttp']/class[@name='DispatchingAuthenticator.Builder']"
	[global::Android.Runtime.Register ("com/tordanex/okhttp/DispatchingAuthenticator$Builder", DoNotGenerateAcw=true)]
	public sealed class Builder : global::Java.Lang.Object {
			/// <summary>
			/// JNI class handle for the nested Java class.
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
			/// Internal wrapping constructor, used by the runtime when Java returns a builder
			/// object.
			/// </summary>
			internal Builder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Uses the nested class name with a dollar sign, which is how JNI names inner classes.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/tordanex/okhttp/DispatchingAuthenticator$Builder", typeof (DispatchingAuthenticator.Builder));

			// Metadata.xml XPath method reference: path="/api/package[@name='com.tordanex.okhttp']/class[@name='DispatchingAuthenticator.Builder']/method[@name='build' and count(parameter)=0]"
			[global::Android.Runtime.Register ("build", "()Lcom/tordanex/okhttp/DispatchingAuthenticator;", "")]
			public unsafe global::Com.Tordanex.Okhttp.DispatchingAuthenticator Build ()
			{
				// Calls the Java build method with no arguments and takes ownership of the
				// returned local reference in a DispatchingAuthenticator wrapper.
				return global::Java.Lang.Object.GetObject<global::Com.Tordanex.Okhttp.DispatchingAuthenticator> (_members.InstanceMethods.InvokeAbstractObjectMethod ("build.()Lcom/tordanex/okhttp/DispatchingAuthenticator;", this, null).Handle, JniHandleOwnership.TransferLocalRef)!;
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.tordanex.okhttp']/class[@name='DispatchingAuthenticator.Builder']/method[@name='with' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='okhttp3.Authenticator']]"
			[global::Android.Runtime.Register ("with", "(Ljava/lang/String;Lokhttp3/Authenticator;)Lcom/tordanex/okhttp/DispatchingAuthenticator$Builder;", "")]
			public unsafe global::Com.Tordanex.Okhttp.DispatchingAuthenticator.Builder With (string? scheme, global::Square.OkHttp3.IAuthenticator? authenticator)
			{
				// Turns the managed scheme into a Java string local reference, which the finally
				// block deletes after the call.
				IntPtr native_scheme = JNIEnv.NewString (scheme);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					__args [0] = new JniArgumentValue (native_scheme);
					__args [1] = new JniArgumentValue (authenticator == null ? IntPtr.Zero : ((global::Java.Lang.Object) authenticator).Handle);
					// The Java method returns a builder, which this wraps and returns, so calls
					// can be chained, for example new Builder().With(a, x).With(b, y).Build().
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("with.(Ljava/lang/String;Lokhttp3/Authenticator;)Lcom/tordanex/okhttp/DispatchingAuthenticator$Builder;", this, __args);
					return global::Java.Lang.Object.GetObject<global::Com.Tordanex.Okhttp.DispatchingAuthenticator.Builder> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
					// Only the string reference is created here, so it is the only one deleted;
					// the authenticator wrapper is kept alive until the call has returned.
					JNIEnv.DeleteLocalRef (native_scheme);
					GC.KeepAlive (authenticator);
				}
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tordanex.okhttp']/class[@name='DispatchingAuthenticator.Builder']/constructor[@name='DispatchingAuthenticator.Builder' and count(parameter)=0]"
			[global::Android.Runtime.Register (".ctor", "()V", "")]
			public unsafe Builder () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Skips creation when the wrapper already has a Java peer.
				if (Handle != IntPtr.Zero)
					return;

				// No constructor arguments, so null is passed for the argument pointer to both
				// start and finish.
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			}

	}

	}
}
