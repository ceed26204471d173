/*
 * Wraps a Java authenticator class as a managed object, so C# code can construct it and call its
 * authenticate and authenticateWithState methods through JNI. Every constructor, call and class
 * lookup goes through the shared _members table, which ties the Java class name to this managed
 * type. Calls from C# turn each argument into its JNI handle, invoke the Java method, and wrap the
 * returned handle as a Request. Calls from Java go the other way: the Register attributes name
 * handler getters that supply a cached delegate. Its static n_ method rebuilds managed wrappers
 * from the raw handles and calls the virtual C# method, so a C# subclass override is what runs.
 */
using System;
using System.ComponentModel;
using Android.Runtime;
using Java.Interop;
using Square.OkHttp3;

namespace Com.Tordanex.Okhttp.Basic {
	/// <summary>
	/// DoNotGenerateAcw=true means no Java callable wrapper is produced for this class, because the
	/// Java class already exists under the registered name.
	/// </summary>
	[global::Android.Runtime.Register ("com/tordanex/okhttp/basic/BasicAuthenticator", DoNotGenerateAcw=true)]
	public class BasicAuthenticator : global::Java.Lang.Object, global::Com.Tordanex.Okhttp.Digest.ICachingAuthenticator
	{
		/// <summary>
		/// Cached marshalling delegate for Java calls to authenticate. It stays null until its
		/// handler getter first runs.
		/// </summary>
		static Delegate cb_authenticate_Lokhttp3_Route_Lokhttp3_Response_;
		/// <summary>
		/// Cached marshalling delegate for Java calls to authenticateWithState, filled on first use
		/// in the same way.
		/// </summary>
		static Delegate cb_authenticateWithState_Lokhttp3_Route_Lokhttp3_Request_;

		/// <summary>
		/// JNI class handle of the bound Java class, read from _members.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Together with ThresholdType, tells the runtime which Java class and which managed type
		/// this binding level stands for.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The runtime uses this to wrap an existing Java instance from its handle; transfer says
		/// whether this wrapper takes over that JNI reference.
		/// </summary>
		protected BasicAuthenticator (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "(Lcom/tordanex/okhttp/digest/Credentials;)V", "")]
		public unsafe BasicAuthenticator (global::Com.Tordanex.Okhttp.Digest.Credentials credentials) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "(Lcom/tordanex/okhttp/digest/Credentials;)V";

			// A nonzero Handle means a Java instance is already attached, for example when the
			// runtime built this peer for an existing Java object, so the constructor returns
			// instead of creating a second one.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				// Stack-allocated argument array whose single slot matches the one object
				// parameter in __id.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null credentials object is passed as a zero handle, which Java receives as
				// null.
				__args [0] = new JniArgumentValue ((credentials == null) ? IntPtr.Zero : ((global::Java.Lang.Object) credentials).Handle);
				// Starts creating the Java object with the constructor signature in __id; passing
				// GetType() lets the runtime choose the Java class for the actual managed type.
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				// Binds this wrapper to the new Java object and takes ownership of the local
				// reference; this must happen before FinishCreateInstance so the instance already
				// has a handle.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// Keeps credentials reachable until the JNI call is done with its handle, so it
				// cannot be collected partway through.
				global::System.GC.KeepAlive (credentials);
			}
		}

		[Register (".ctor", "(Lcom/tordanex/okhttp/digest/Credentials;Ljava/nio/charset/Charset;)V", "")]
		public unsafe BasicAuthenticator (global::Com.Tordanex.Okhttp.Digest.Credentials credentials, global::Java.Nio.Charset.Charset credentialsCharset) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "(Lcom/tordanex/okhttp/digest/Credentials;Ljava/nio/charset/Charset;)V";

			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((credentials == null) ? IntPtr.Zero : ((global::Java.Lang.Object) credentials).Handle);
				// A null charset is also sent as a zero handle; what that means is decided by the
				// Java constructor.
				__args [1] = new JniArgumentValue ((credentialsCharset == null) ? IntPtr.Zero : ((global::Java.Lang.Object) credentialsCharset).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				global::System.GC.KeepAlive (credentials);
				global::System.GC.KeepAlive (credentialsCharset);
			}
		}

		/// <summary>
		/// Connector named in the Register attribute on Authenticate; builds the Java-to-managed
		/// delegate on first call and caches it in the static field.
		/// </summary>
		static Delegate GetAuthenticate_Lokhttp3_Route_Lokhttp3_Response_Handler ()
		{
			if (cb_authenticate_Lokhttp3_Route_Lokhttp3_Response_ == null)
				cb_authenticate_Lokhttp3_Route_Lokhttp3_Response_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLL_L (n_Authenticate_Lokhttp3_Route_Lokhttp3_Response_));
			return cb_authenticate_Lokhttp3_Route_Lokhttp3_Response_;
		}

		/// <summary>
		/// Runs when Java calls authenticate on an object backed by a managed peer; DoNotTransfer
		/// wraps the handles without taking ownership, because they belong to the calling Java
		/// frame.
		/// </summary>
		static IntPtr n_Authenticate_Lokhttp3_Route_Lokhttp3_Response_ (IntPtr jnienv, IntPtr native__this, IntPtr native_route, IntPtr native_response)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Tordanex.Okhttp.Basic.BasicAuthenticator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var route = global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Route> (native_route, JniHandleOwnership.DoNotTransfer);
			var response = global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Response> (native_response, JniHandleOwnership.DoNotTransfer);
			// Calling the virtual method lets a C# override run; the Request it returns becomes a
			// new local reference for Java to receive.
			return JNIEnv.ToLocalJniHandle (__this.Authenticate (route, response));
		}

		[Register ("authenticate", "(Lokhttp3/Route;Lokhttp3/Response;)Lokhttp3/Request;", "GetAuthenticate_Lokhttp3_Route_Lokhttp3_Response_Handler")]
		public virtual unsafe global::Square.OkHttp3.Request Authenticate (global::Square.OkHttp3.Route route, global::Square.OkHttp3.Response response)
		{
			const string __id = "authenticate.(Lokhttp3/Route;Lokhttp3/Response;)Lokhttp3/Request;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((route == null) ? IntPtr.Zero : ((global::Java.Lang.Object) route).Handle);
				__args [1] = new JniArgumentValue ((response == null) ? IntPtr.Zero : ((global::Java.Lang.Object) response).Handle);
				// Calls the Java authenticate method found by the name and signature in __id.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Wraps the returned local reference and takes ownership of it.
				return global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Request> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (route);
				global::System.GC.KeepAlive (response);
			}
		}

		/// <summary>
		/// Same lazy caching as the authenticate handler, but for authenticateWithState.
		/// </summary>
		static Delegate GetAuthenticateWithState_Lokhttp3_Route_Lokhttp3_Request_Handler ()
		{
			if (cb_authenticateWithState_Lokhttp3_Route_Lokhttp3_Request_ == null)
				cb_authenticateWithState_Lokhttp3_Route_Lokhttp3_Request_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLL_L (n_AuthenticateWithState_Lokhttp3_Route_Lokhttp3_Request_));
			return cb_authenticateWithState_Lokhttp3_Route_Lokhttp3_Request_;
		}

		/// <summary>
		/// Mirrors the authenticate callback, except that the second handle is wrapped as a Request
		/// instead of a Response.
		/// </summary>
		static IntPtr n_AuthenticateWithState_Lokhttp3_Route_Lokhttp3_Request_ (IntPtr jnienv, IntPtr native__this, IntPtr native_route, IntPtr native_request)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Tordanex.Okhttp.Basic.BasicAuthenticator> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var route = global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Route> (native_route, JniHandleOwnership.DoNotTransfer);
			var request = global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Request> (native_request, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.AuthenticateWithState (route, request));
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.tordanex.okhttp.basic']/class[@name='BasicAuthenticator']/method[@name='authenticateWithState' and count(parameter)=2 and parameter[1][@type='okhttp3.Route'] and parameter[2][@type='okhttp3.Request']]"
		[Register ("authenticateWithState", "(Lokhttp3/Route;Lokhttp3/Request;)Lokhttp3/Request;", "GetAuthenticateWithState_Lokhttp3_Route_Lokhttp3_Request_Handler")]
		public virtual unsafe global::Square.OkHttp3.Request AuthenticateWithState (global::Square.OkHttp3.Route route, global::Square.OkHttp3.Request request)
		{
			// Implements ICachingAuthenticator and marshals route and request in the same way that
			// Authenticate marshals its arguments.
			const string __id = "authenticateWithState.(Lokhttp3/Route;Lokhttp3/Request;)Lokhttp3/Request;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((route == null) ? IntPtr.Zero : ((global::Java.Lang.Object) route).Handle);
				__args [1] = new JniArgumentValue ((request == null) ? IntPtr.Zero : ((global::Java.Lang.Object) request).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Square.OkHttp3.Request> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (route);
				global::System.GC.KeepAlive (request);
			}
		}

		/// <summary>
		/// Peer-member table created once for the type; every handle lookup, constructor and method
		/// call above reads it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tordanex/okhttp/basic/BasicAuthenticator", typeof (BasicAuthenticator));
	}
}
