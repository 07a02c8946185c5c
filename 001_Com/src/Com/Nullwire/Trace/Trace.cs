/*
 * Binds three Java classes so C# code can reach them through JNI. DefaultExceptionHandler
 * implements Thread.IUncaughtExceptionHandler: its constructor passes another handler on to Java,
 * UncaughtException calls the Java method, and when Java calls uncaughtException on a managed
 * subclass the call arrives in n_UncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_, found
 * through a lazily created delegate, which forwards to the virtual UncaughtException.
 * ExceptionHandler wraps two static register overloads, submitStackTraces and the TAG field, and G
 * exposes seven Java static string fields as properties. Each class keeps a static _members table
 * keyed by its JNI class name, through which its Java calls and field accesses go; C# strings are
 * copied into Java local references that are deleted once the call returns.
 */
using System;
using Android.Runtime;
using Java.Lang;
using Java.IO;
using Java.Interop;

namespace Com.Nullwire.Trace {
	/// <summary>
	/// DoNotGenerateAcw=true maps this type onto the existing Java class instead of producing a new
	/// Java wrapper for it.
	/// </summary>
	[global::Android.Runtime.Register ("com/nullwire/trace/DefaultExceptionHandler", DoNotGenerateAcw=true)]
	public class DefaultExceptionHandler : global::Java.Lang.Object, global::Java.Lang.Thread.IUncaughtExceptionHandler {
		
		/// <summary>
		/// Null until GetUncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_Handler first
		/// runs, after which that method keeps returning this same delegate.
		/// </summary>
		static Delegate cb_uncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_;
		
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2087:RequireDynamicallyAccessedMembers", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2087:RequireDynamicallyAccessedMembers", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2087:RequireDynamicallyAccessedMembers", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
		
		/// <summary>
		/// Wrapping constructor for a Java instance that already exists; transfer decides whether
		/// this peer takes over javaReference.
		/// </summary>
		protected DefaultExceptionHandler (IntPtr javaReference, JniHandleOwnership transfer) : base (
			javaReference, transfer)
		{
		}
		
		/// <summary>
		/// Creates a new Java object whose constructor receives defaultExceptionHandler. A null
		/// defaultExceptionHandler reaches Java as a null reference.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2087:RequireDynamicallyAccessedMembers", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "<Pending>")]
		[global::Android.Runtime.Register (".ctor", "(Ljava/lang/Thread$UncaughtExceptionHandler;)V", "")]
		public unsafe DefaultExceptionHandler (global::Java.Lang.Thread.IUncaughtExceptionHandler defaultExceptionHandler) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means a Java object already backs this peer, so no
			// second object is created.
			if (Handle != IntPtr.Zero)
				return;
			
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The interface has no Handle, so the argument is cast to Java.Lang.Object; an
				// implementation that is not a Java.Lang.Object makes the cast throw
				// InvalidCastException before any Java call.
				__args [0] = new JniArgumentValue ((defaultExceptionHandler == null) ? IntPtr.Zero : ((global::Java.Lang.Object) defaultExceptionHandler).Handle);
				// The JNI signature picks the Java constructor that takes a
				// Thread.UncaughtExceptionHandler; the handle is set before FinishCreateInstance
				// receives this.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/Thread$UncaughtExceptionHandler;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/Thread$UncaughtExceptionHandler;)V", this, __args);
			} finally {
				// Only defaultExceptionHandler's raw handle was passed. KeepAlive stops the GC from
				// collecting defaultExceptionHandler, and releasing that handle, before Java returns.
				global::System.GC.KeepAlive (defaultExceptionHandler);
			}
		}
		
		/// <summary>
		/// The Register attribute on UncaughtException names this method, so this is how the
		/// runtime obtains the native callback for a managed subclass. The delegate is cached so
		/// later lookups reuse it.
		/// </summary>
		static Delegate GetUncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_Handler ()
		{
			if (cb_uncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_ == null)
				cb_uncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_UncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_);
			return cb_uncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_;
		}
		
		/// <summary>
		/// Entry point when Java calls uncaughtException on a managed subclass. DoNotTransfer is
		/// used because the references stay owned by the Java caller for the call. A null from Java
		/// still arrives as a null thread or ex, whatever the ! says.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		static void n_UncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_ (IntPtr jnienv, IntPtr native__this, IntPtr native_thread, IntPtr native_ex)
		{
			// Finds or creates the managed peer behind native__this; the object is cast to
			// DefaultExceptionHandler, so a C# subclass comes back as its own type.
			DefaultExceptionHandler __this = global::Java.Lang.Object.GetObject<DefaultExceptionHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Java.Lang.Thread thread = global::Java.Lang.Object.GetObject<global::Java.Lang.Thread> (native_thread, JniHandleOwnership.DoNotTransfer)!;
			global::Java.Lang.Throwable ex = global::Java.Lang.Object.GetObject<global::Java.Lang.Throwable> (native_ex, JniHandleOwnership.DoNotTransfer)!;
			// Calling the virtual method lets a C# override run. If there is no override, the base
			// method below sends the call back into Java.
			__this.UncaughtException (thread, ex);
		}
		
		/// <summary>
		/// The third Register argument names the connector method that supplies the native callback
		/// for overrides of this method.
		/// </summary>
		[global::Android.Runtime.Register ("uncaughtException", "(Ljava/lang/Thread;Ljava/lang/Throwable;)V", "GetUncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_Handler")]
		public virtual unsafe void UncaughtException (global::Java.Lang.Thread thread, global::Java.Lang.Throwable ex)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((thread == null) ? IntPtr.Zero : thread.Handle);
				// As in the constructor, ex is cast to Java.Lang.Object to read its Handle, and a
				// null thread or ex becomes IntPtr.Zero.
				__args [1] = new JniArgumentValue ((ex == null) ? IntPtr.Zero : ((global::Java.Lang.Object) ex).Handle);
				// The method is looked up by its name and JNI signature joined with a dot; the key
				// must match the Java declaration exactly.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("uncaughtException.(Ljava/lang/Thread;Ljava/lang/Throwable;)V", this, __args);
			} finally {
				// Only raw handles went to Java, so both wrappers are held until the call has
				// returned.
				global::System.GC.KeepAlive (thread);
				global::System.GC.KeepAlive (ex);
			}
		}
		
		/// <summary>
		/// Holds the class binding for com/nullwire/trace/DefaultExceptionHandler that the
		/// constructor and UncaughtException use.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/nullwire/trace/DefaultExceptionHandler", typeof (DefaultExceptionHandler));
		
	}
}

namespace Com.Nullwire.Trace {
	
	
	/// <summary>
	/// Binds the Java class in place; the static members below call into its static methods and its
	/// TAG field.
	/// </summary>
	[global::Android.Runtime.Register ("com/nullwire/trace/ExceptionHandler", DoNotGenerateAcw=true)]
	public class ExceptionHandler : global::Java.Lang.Object {
		/// <summary>
		/// Wraps the Java static field TAG; each get or set is a JNI field access, and the value is
		/// not cached on the C# side.
		/// </summary>
		[global::Android.Runtime.Register ("TAG")]
		public static string Tag {
			get {
				// The field is read as a local reference, and GetString with TransferLocalRef
				// copies it into a C# string and releases that reference.
				return global::Android.Runtime.JNIEnv.GetString (_members.StaticFields.GetObjectValue ("TAG.Ljava/lang/String;").Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				// The value is copied into a new Java string before the field is assigned, and the
				// static field then holds its own reference to that string.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.StaticFields.SetValue ("TAG.Ljava/lang/String;", new JniObjectReference (native_value, JniObjectReferenceType.Invalid));
				} finally {
					// Deleting the local reference in finally frees it even when SetValue throws,
					// and the field's own reference keeps the string alive.
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		
		/// <summary>
		/// JNI class handle of ExceptionHandler, as resolved by _members.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2087:RequireDynamicallyAccessedMembers", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2087:RequireDynamicallyAccessedMembers", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2087:RequireDynamicallyAccessedMembers", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
		
		/// <summary>
		/// Wraps an existing Java instance; transfer sets who owns javaReference.
		/// </summary>
		protected ExceptionHandler (IntPtr javaReference, JniHandleOwnership transfer) : base (
			javaReference, transfer)
		{
		}
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2087:RequireDynamicallyAccessedMembers", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		unsafe public ExceptionHandler () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java object exists, so no second one is
			// created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Allocates the Java object, hands its local reference to this peer, then runs the
				// Java constructor with the handle already in place.
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}
		
		/// <summary>
		/// Calls the static Java register(Context) and returns its boolean result unchanged; a null
		/// context reaches Java as a null reference.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::Android.Runtime.Register ("register", "(Landroid/content/Context;)Z", "")]
		public static unsafe bool Register (global::Android.Content.Context context)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : context.Handle);
				// The key joins the method name and JNI signature, which tells this overload apart
				// from the one taking a URL.
				return _members.StaticMethods.InvokeBooleanMethod ("register.(Landroid/content/Context;)Z", __args);
			} finally {
				// Only context's raw handle went to Java, so the wrapper is kept alive until the
				// call returns.
				global::System.GC.KeepAlive (context);
			}
		}
		
		/// <summary>
		/// Overload with the URL that traces are sent to. url is copied into a new Java string
		/// before the call.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::Android.Runtime.Register ("register", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		public static unsafe void Register (global::Android.Content.Context context, string url)
		{
			// The string is created before the try, so a failure here leaves nothing to delete;
			// once it succeeds, the finally block frees it.
			IntPtr native_url = JNIEnv.NewString (url);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : context.Handle);
				__args [1] = new JniArgumentValue (native_url);
				_members.StaticMethods.InvokeVoidMethod ("register.(Landroid/content/Context;Ljava/lang/String;)V", __args);
			} finally {
				// Java has returned by now, so the local reference to the copied URL is released,
				// and then context is kept alive up to this point.
				JNIEnv.DeleteLocalRef (native_url);
				global::System.GC.KeepAlive (context);
			}
		}
		
		/// <summary>
		/// Static call with no arguments, so a null argument pointer is passed.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::Android.Runtime.Register ("submitStackTraces", "()V", "")]
		public static unsafe void SubmitStackTraces ()
		{
			_members.StaticMethods.InvokeVoidMethod ("submitStackTraces.()V", null);
		}
		
		/// <summary>
		/// Holds the class binding for com/nullwire/trace/ExceptionHandler that every member of
		/// ExceptionHandler uses.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/nullwire/trace/ExceptionHandler", typeof (ExceptionHandler));
		
	}
	
	/// <summary>
	/// Its code wraps seven static String fields of the Java class, plus the usual peer members and
	/// constructors.
	/// </summary>
	[global::Android.Runtime.Register ("com/nullwire/trace/G", DoNotGenerateAcw=true)]
	public class G : global::Java.Lang.Object {
		/// <summary>
		/// Like ExceptionHandler.Tag, each property reads or writes the Java static field named in
		/// its key, the field name joined by a dot to its JNI type descriptor.
		/// </summary>
		[global::Android.Runtime.Register ("ANDROID_VERSION")]
		public static string AndroidVersion {
			get {
				return global::Android.Runtime.JNIEnv.GetString (_members.StaticFields.GetObjectValue ("ANDROID_VERSION.Ljava/lang/String;").Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.StaticFields.SetValue ("ANDROID_VERSION.Ljava/lang/String;", new JniObjectReference (native_value, JniObjectReferenceType.Invalid));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		/// <summary>
		/// Reads and writes go straight to the Java field APP_PACKAGE, so a value set from Java is
		/// seen here on the next get.
		/// </summary>
		[global::Android.Runtime.Register ("APP_PACKAGE")]
		public static string AppPackage {
			get {
				return global::Android.Runtime.JNIEnv.GetString (_members.StaticFields.GetObjectValue ("APP_PACKAGE.Ljava/lang/String;").Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.StaticFields.SetValue ("APP_PACKAGE.Ljava/lang/String;", new JniObjectReference (native_value, JniObjectReferenceType.Invalid));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		/// <summary>
		/// Same pattern, bound to the Java field APP_VERSION.
		/// </summary>
		[global::Android.Runtime.Register ("APP_VERSION")]
		public static string AppVersion {
			get {
				return global::Android.Runtime.JNIEnv.GetString (_members.StaticFields.GetObjectValue ("APP_VERSION.Ljava/lang/String;").Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.StaticFields.SetValue ("APP_VERSION.Ljava/lang/String;", new JniObjectReference (native_value, JniObjectReferenceType.Invalid));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		/// <summary>
		/// Same pattern, bound to the Java field FILES_PATH.
		/// </summary>
		[global::Android.Runtime.Register ("FILES_PATH")]
		public static string FilesPath {
			get {
				return global::Android.Runtime.JNIEnv.GetString (_members.StaticFields.GetObjectValue ("FILES_PATH.Ljava/lang/String;").Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.StaticFields.SetValue ("FILES_PATH.Ljava/lang/String;", new JniObjectReference (native_value, JniObjectReferenceType.Invalid));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		/// <summary>
		/// Same pattern, bound to the Java field PHONE_MODEL.
		/// </summary>
		[global::Android.Runtime.Register ("PHONE_MODEL")]
		public static string PhoneModel {
			get {
				return global::Android.Runtime.JNIEnv.GetString (_members.StaticFields.GetObjectValue ("PHONE_MODEL.Ljava/lang/String;").Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.StaticFields.SetValue ("PHONE_MODEL.Ljava/lang/String;", new JniObjectReference (native_value, JniObjectReferenceType.Invalid));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		/// <summary>
		/// The Java field name here is mixed case, unlike the others, and the key must match it
		/// exactly or the field lookup fails.
		/// </summary>
		[global::Android.Runtime.Register ("TraceVersion")]
		public static string TraceVersion {
			get {
				return global::Android.Runtime.JNIEnv.GetString (_members.StaticFields.GetObjectValue ("TraceVersion.Ljava/lang/String;").Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.StaticFields.SetValue ("TraceVersion.Ljava/lang/String;", new JniObjectReference (native_value, JniObjectReferenceType.Invalid));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		/// <summary>
		/// Same pattern, bound to the Java field URL.
		/// </summary>
		[global::Android.Runtime.Register ("URL")]
		public static string Url {
			get {
				return global::Android.Runtime.JNIEnv.GetString (_members.StaticFields.GetObjectValue ("URL.Ljava/lang/String;").Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			set {
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					_members.StaticFields.SetValue ("URL.Ljava/lang/String;", new JniObjectReference (native_value, JniObjectReferenceType.Invalid));
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		
		/// <summary>
		/// JNI class handle of G, as resolved by _members.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2087:RequireDynamicallyAccessedMembers", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2087:RequireDynamicallyAccessedMembers", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2087:RequireDynamicallyAccessedMembers", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
		
		/// <summary>
		/// Wraps an existing Java instance of G; transfer sets who owns javaReference.
		/// </summary>
		protected G (IntPtr javaReference, JniHandleOwnership transfer) : base (
			javaReference, transfer)
		{
		}
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2087:RequireDynamicallyAccessedMembers", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		unsafe public G () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java object exists, so no second one is
			// created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// The Java object is allocated, its handle is set, and then the Java constructor
				// runs, in that order.
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}
		
		/// <summary>
		/// Holds the class binding for com/nullwire/trace/G that every property and constructor of
		/// G uses.
		/// </summary>
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/nullwire/trace/G", typeof (G));
		
	}
}
