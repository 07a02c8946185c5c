/*
 * Exposes the Java class's build values to C# as constants and wraps that Java class as a managed
 * peer. Because the values are C# consts, reading them never crosses JNI; only the peer plumbing
 * does. The static _members table resolves the Java class by its JNI name and backs class_ref,
 * JniPeerMembers, ThresholdClass and ThresholdType. The internal constructor wraps a Java
 * reference that already exists, while the public parameterless one creates a new Java object
 * unless a handle is already set.
 */
using System;
using Android.Runtime;
using Java.Lang;
using Java.IO;
using Java.Interop;

namespace Com.Diegocarloslima.Byakugallery.Lib {
	/// <summary>
	/// DoNotGenerateAcw=true binds this type to the existing Java class of the given JNI name, so
	/// no Android callable wrapper is produced for it.
	/// </summary>
	[global::Android.Runtime.Register ("com/diegocarloslima/byakugallery/lib/BuildConfig", DoNotGenerateAcw=true)]
	public sealed class BuildConfig : global::Java.Lang.Object {
		[global::Android.Runtime.Register ("BUILD_TYPE")]
		public const string BuildType = "release";
		[global::Android.Runtime.Register ("DEBUG")]
		public const bool Debug = false;
		[global::Android.Runtime.Register ("FLAVOR")]
		public const string Flavor = "";
		[global::Android.Runtime.Register ("PACKAGE_NAME")]
		public const string PackageName = "com.diegocarloslima.byakugallery.lib";
		[global::Android.Runtime.Register ("VERSION_CODE")]
		public const int VersionCode = 10;
		[global::Android.Runtime.Register ("VERSION_NAME")]
		public const string VersionName = "";
		
		/// <summary>
		/// Returns the JNI class handle that _members resolved, the same value ThresholdClass
		/// returns; it is shared by code that needs the raw class reference.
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
		/// Used when the runtime wraps a Java instance that already exists; transfer tells the peer
		/// whether it takes over javaReference or must leave it to its owner.
		/// </summary>
		internal BuildConfig (IntPtr javaReference, JniHandleOwnership transfer) : base (
			javaReference, transfer)
		{
		}
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2087:RequireDynamicallyAccessedMembers", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2067", Justification = "<Pending>")]
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe BuildConfig () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle set before this point (for example by a subclass) means the Java object
			// already exists, and creating a second one would orphan it.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Creation is split in two: StartCreateInstance allocates the Java object for the
				// "()V" constructor and GetType(), SetHandle takes over its local reference, and
				// only then does FinishCreateInstance receive this, with the handle already set.
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2076:RequireDynamicallyAccessedMembersAttribute", Justification = "https://github.com/xamarin/xamarin-android/issues/8722")]
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/diegocarloslima/byakugallery/lib/BuildConfig", typeof (BuildConfig));
		
	}
}
