/*
 * Wraps a Java class that produces a string caching key from an OkHttp request. The parameterless
 * constructor creates the Java object, and GetCachingKey forwards the request to Java and converts
 * the returned Java string to a managed string. The class is sealed, and the Register attribute on
 * GetCachingKey names no callback handler, so calls only go from managed code to Java.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Android.Runtime;
using Com.Tordanex.Okhttp.Digest;
using Java.Interop;
using Java.Lang;

namespace Com.Tordanex.Okhttp
{
  /// <summary>
  /// Binds to an existing Java class; DoNotGenerateAcw means no new Java class is described for it.
  /// </summary>
  [global::Android.Runtime.Register ("com/tordanex/okhttp/DefaultCacheKeyProvider", DoNotGenerateAcw=true)]
  public sealed class DefaultCacheKeyProvider : global::Java.Lang.Object, global::Com.Tordanex.Okhttp.ICacheKeyProvider {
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
			/// Internal, so only code in this assembly and the runtime wrap existing Java objects
			/// of this type.
			/// </summary>
			internal DefaultCacheKeyProvider (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Cached lookups for the Java class, used by the constructor and GetCachingKey.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("com/tordanex/okhttp/DefaultCacheKeyProvider", typeof (DefaultCacheKeyProvider));

			/// <summary>
			/// The empty third argument means no managed override hook is registered, which fits a
			/// sealed class.
			/// </summary>
			[global::Android.Runtime.Register ("getCachingKey", "(Lokhttp3/Request;)Ljava/lang/String;", "")]
			public unsafe string GetCachingKey (global::Square.OkHttp3.Request? request)
			{
				// A null request is sent as a Java null reference; the finally block keeps the
				// request wrapper alive until Java returns.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (request == null ? IntPtr.Zero : ((global::Java.Lang.Object) request).Handle);
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod ("getCachingKey.(Lokhttp3/Request;)Ljava/lang/String;", this, __args);
					// GetString reads the Java string into a managed string and, through
					// TransferLocalRef, releases the returned local reference.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
					GC.KeepAlive (request);
				}
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.tordanex.okhttp']/class[@name='DefaultCacheKeyProvider']/constructor[@name='DefaultCacheKeyProvider' and count(parameter)=0]"
			[global::Android.Runtime.Register (".ctor", "()V", "")]
			public unsafe DefaultCacheKeyProvider () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Returns early when a Java peer is already bound to this wrapper.
				if (Handle != IntPtr.Zero)
					return;

				// The constructor takes no arguments, so a null argument pointer is passed to both
				// start and finish.
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			}

	}
}
