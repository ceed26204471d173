/*
 * Exposes a Java header-value formatter to .NET over JNI and lets managed subclasses override its
 * virtual methods. Calls from C# pack their arguments into a stack-allocated JniArgumentValue
 * array and invoke the Java method by its name and signature through the static _members table.
 * Calls from Java enter through a static n_ method, reached via a lazily cached delegate, which
 * wraps the raw handles and dispatches to the virtual C# method. That way an override in a managed
 * subclass is seen by Java callers too. Every member shares the one _members instance to reach the
 * Java class, its static field and its methods.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace Com.Tordanex.Okhttp.Digest.Fromhttpclient {
	/// <summary>
	/// DoNotGenerateAcw=true means the Java class already exists, so no Java callable wrapper is
	/// produced for this type.
	/// </summary>
	[global::Android.Runtime.Register ("com/tordanex/okhttp/digest/fromhttpclient/BasicHeaderValueFormatter", DoNotGenerateAcw=true)]
	public class BasicHeaderValueFormatter : global::Java.Lang.Object {


		[global::Android.Runtime.Register ("DEFAULT")]
		public static global::Com.Tordanex.Okhttp.Digest.Fromhttpclient.BasicHeaderValueFormatter Default {
			get {
				// Each read of Default performs a fresh JNI static-field lookup; TransferLocalRef
				// hands the returned local reference to the wrapper, which then owns and releases
				// it.
				return global::Java.Lang.Object.GetObject<global::Com.Tordanex.Okhttp.Digest.Fromhttpclient.BasicHeaderValueFormatter> (_members.StaticFields.GetObjectValue ("DEFAULT.Lcom/tordanex/okhttp/digest/fromhttpclient/BasicHeaderValueFormatter;").Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
		}

		internal static new IntPtr class_ref {
			get {
				// Returns the JNI class handle held by _members; the new modifier hides the base
				// member of the same name.
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Returning this type's _members makes the base Java.Lang.Object machinery resolve
			// fields and methods on this Java class rather than on java.lang.Object.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// Together with ThresholdType, this tells the base class which class the bindings
			// describe, so it can tell this exact type from a managed subclass.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer says whether this wrapper takes ownership of the
		/// handle.
		/// </summary>
		protected BasicHeaderValueFormatter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe BasicHeaderValueFormatter () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "()V";

			// A non-zero handle means the Java peer already exists, for example when a subclass
			// constructor has already created it, so creating another would leave an orphaned Java
			// object.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// Passing the runtime type rather than typeof(BasicHeaderValueFormatter) lets a
			// managed subclass get its own Java peer; Start, SetHandle and Finish must run in this
			// order.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		static Delegate cb_doFormatValue_Ljava_lang_StringBuilder_Ljava_lang_String_Z;
#pragma warning disable 0169
		static Delegate GetDoFormatValue_Ljava_lang_StringBuilder_Ljava_lang_String_ZHandler ()
		{
			// The delegate is built on first request and reused afterwards; the Register attribute
			// on DoFormatValue names this method as the one that supplies it.
			if (cb_doFormatValue_Ljava_lang_StringBuilder_Ljava_lang_String_Z == null)
				cb_doFormatValue_Ljava_lang_StringBuilder_Ljava_lang_String_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLZ_V) n_DoFormatValue_Ljava_lang_StringBuilder_Ljava_lang_String_Z);
			return cb_doFormatValue_Ljava_lang_StringBuilder_Ljava_lang_String_Z;
		}

		static void n_DoFormatValue_Ljava_lang_StringBuilder_Ljava_lang_String_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_buffer, IntPtr native_value, bool quote)
		{
			// DoNotTransfer is used because the references belong to the Java caller; the wrapper
			// must not release them.
			global::Com.Tordanex.Okhttp.Digest.Fromhttpclient.BasicHeaderValueFormatter __this = global::Java.Lang.Object.GetObject<global::Com.Tordanex.Okhttp.Digest.Fromhttpclient.BasicHeaderValueFormatter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.StringBuilder buffer = global::Java.Lang.Object.GetObject<global::Java.Lang.StringBuilder> (native_buffer, JniHandleOwnership.DoNotTransfer);
			string value = JNIEnv.GetString (native_value, JniHandleOwnership.DoNotTransfer);
			// Virtual dispatch here is what routes a Java-side call into a managed override.
			__this.DoFormatValue (buffer, value, quote);
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("doFormatValue", "(Ljava/lang/StringBuilder;Ljava/lang/String;Z)V", "GetDoFormatValue_Ljava_lang_StringBuilder_Ljava_lang_String_ZHandler")]
		protected virtual unsafe void DoFormatValue (global::Java.Lang.StringBuilder buffer, string value, bool quote)
		{
			// The Java string is a local reference, released in the finally block even if the Java
			// call throws.
			IntPtr native_value = JNIEnv.NewString (value);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				// A null buffer is sent as a null handle, so the Java method receives null.
				__args [0] = new JniArgumentValue ((buffer == null) ? IntPtr.Zero : ((global::Java.Lang.Object) buffer).Handle);
				__args [1] = new JniArgumentValue (native_value);
				__args [2] = new JniArgumentValue (quote);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("doFormatValue.(Ljava/lang/StringBuilder;Ljava/lang/String;Z)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_value);
				// Only the raw handle sits in the argument array, so this keeps the buffer wrapper
				// from being collected before the Java call returns.
				GC.KeepAlive (buffer);
			}
		}

		static Delegate cb_formatNameValuePair_Ljava_lang_StringBuilder_Lcom_tordanex_okhttp_digest_fromhttpclient_NameValuePair_Z;
#pragma warning disable 0169
		static Delegate GetFormatNameValuePair_Ljava_lang_StringBuilder_Lcom_tordanex_okhttp_digest_fromhttpclient_NameValuePair_ZHandler ()
		{
			if (cb_formatNameValuePair_Ljava_lang_StringBuilder_Lcom_tordanex_okhttp_digest_fromhttpclient_NameValuePair_Z == null)
				cb_formatNameValuePair_Ljava_lang_StringBuilder_Lcom_tordanex_okhttp_digest_fromhttpclient_NameValuePair_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLLZ_L) n_FormatNameValuePair_Ljava_lang_StringBuilder_Lcom_tordanex_okhttp_digest_fromhttpclient_NameValuePair_Z);
			return cb_formatNameValuePair_Ljava_lang_StringBuilder_Lcom_tordanex_okhttp_digest_fromhttpclient_NameValuePair_Z;
		}

		static IntPtr n_FormatNameValuePair_Ljava_lang_StringBuilder_Lcom_tordanex_okhttp_digest_fromhttpclient_NameValuePair_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_charBuffer, IntPtr native_nvp, bool quote)
		{
			global::Com.Tordanex.Okhttp.Digest.Fromhttpclient.BasicHeaderValueFormatter __this = global::Java.Lang.Object.GetObject<global::Com.Tordanex.Okhttp.Digest.Fromhttpclient.BasicHeaderValueFormatter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.StringBuilder charBuffer = global::Java.Lang.Object.GetObject<global::Java.Lang.StringBuilder> (native_charBuffer, JniHandleOwnership.DoNotTransfer);
			// The pair is wrapped as the INameValuePair interface, so any Java object implementing
			// the Java interface can be passed through.
			global::Com.Tordanex.Okhttp.Digest.Fromhttpclient.INameValuePair nvp = global::Java.Lang.Object.GetObject<global::Com.Tordanex.Okhttp.Digest.Fromhttpclient.INameValuePair> (native_nvp, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.StringBuilder __ret = __this.FormatNameValuePair (charBuffer, nvp, quote);
			// Returns a new local reference that the Java caller owns, built from the managed
			// result.
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("formatNameValuePair", "(Ljava/lang/StringBuilder;Lcom/tordanex/okhttp/digest/fromhttpclient/NameValuePair;Z)Ljava/lang/StringBuilder;", "GetFormatNameValuePair_Ljava_lang_StringBuilder_Lcom_tordanex_okhttp_digest_fromhttpclient_NameValuePair_ZHandler")]
		public virtual unsafe global::Java.Lang.StringBuilder FormatNameValuePair (global::Java.Lang.StringBuilder charBuffer, global::Com.Tordanex.Okhttp.Digest.Fromhttpclient.INameValuePair nvp, bool quote)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue ((charBuffer == null) ? IntPtr.Zero : ((global::Java.Lang.Object) charBuffer).Handle);
				// The pair is sent as its Java handle, and null becomes a null handle.
				__args [1] = new JniArgumentValue ((nvp == null) ? IntPtr.Zero : ((global::Java.Lang.Object) nvp).Handle);
				__args [2] = new JniArgumentValue (quote);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("formatNameValuePair.(Ljava/lang/StringBuilder;Lcom/tordanex/okhttp/digest/fromhttpclient/NameValuePair;Z)Ljava/lang/StringBuilder;", this, __args);
				// The returned StringBuilder wrapper takes over the local reference from the call;
				// it may or may not be the same Java object as charBuffer, depending on the Java
				// implementation.
				return global::Java.Lang.Object.GetObject<global::Java.Lang.StringBuilder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (charBuffer);
				// Both arguments are kept alive until the Java method has finished, because only
				// their handles were passed.
				GC.KeepAlive (nvp);
			}
		}

		static Delegate cb_isSeparator_C;
#pragma warning disable 0169
		static Delegate GetIsSeparator_CHandler ()
		{
			// Cached like the other handlers, so each Java-to-managed callback type builds its
			// delegate only once.
			if (cb_isSeparator_C == null)
				cb_isSeparator_C = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPC_Z) n_IsSeparator_C);
			return cb_isSeparator_C;
		}

		static bool n_IsSeparator_C (IntPtr jnienv, IntPtr native__this, char ch)
		{
			global::Com.Tordanex.Okhttp.Digest.Fromhttpclient.BasicHeaderValueFormatter __this = global::Java.Lang.Object.GetObject<global::Com.Tordanex.Okhttp.Digest.Fromhttpclient.BasicHeaderValueFormatter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Java's char arrives as a C# char, so no conversion happens between the callback and
			// the override.
			bool __ret = __this.IsSeparator (ch);
			return __ret;
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("isSeparator", "(C)Z", "GetIsSeparator_CHandler")]
		protected virtual unsafe bool IsSeparator (char ch)
		{
			const string __id = "isSeparator.(C)Z";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (ch);
			// The Java method decides which characters count as separators; the result is passed
			// through unchanged.
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			return __rm;
		}

		static Delegate cb_isUnsafe_C;
#pragma warning disable 0169
		static Delegate GetIsUnsafe_CHandler ()
		{
			// Same lazy caching as GetIsSeparator_CHandler, under its own static field.
			if (cb_isUnsafe_C == null)
				cb_isUnsafe_C = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPC_Z) n_IsUnsafe_C);
			return cb_isUnsafe_C;
		}

		static bool n_IsUnsafe_C (IntPtr jnienv, IntPtr native__this, char ch)
		{
			global::Com.Tordanex.Okhttp.Digest.Fromhttpclient.BasicHeaderValueFormatter __this = global::Java.Lang.Object.GetObject<global::Com.Tordanex.Okhttp.Digest.Fromhttpclient.BasicHeaderValueFormatter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Dispatches to the virtual IsUnsafe, so a managed override answers Java callers.
			bool __ret = __this.IsUnsafe (ch);
			return __ret;
		}
#pragma warning restore 0169

		[global::Android.Runtime.Register ("isUnsafe", "(C)Z", "GetIsUnsafe_CHandler")]
		protected virtual unsafe bool IsUnsafe (char ch)
		{
			const string __id = "isUnsafe.(C)Z";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (ch);
			// Which characters count as unsafe is decided by the Java method or a subclass
			// override, not by this wrapper.
			var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
			return __rm;
		}

		/// <summary>
		/// Built once, when the type is first initialized, from the Java class name and this
		/// managed type; every property, constructor and method above reads through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/tordanex/okhttp/digest/fromhttpclient/BasicHeaderValueFormatter", typeof (BasicHeaderValueFormatter));
	}
}
