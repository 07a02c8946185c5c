// Stand-in for the Android platform: Android.Runtime (JNI handles and environment, Register, peers).
using System;
using Java.Interop;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector) : this(name)
        {
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType)
        {
        }
    }

    // The JNI environment over the stand-in's handle table (Java.Interop.JavaVm).
    public static class JNIEnv
    {
        /// <summary>
        /// Always IntPtr.Zero in this stub, unlike Xamarin.Android, where it is the calling
        /// thread's JNIEnv pointer; JavaVm.CallMethod passes it as the marshal delegate's first
        /// argument.
        /// </summary>
        public static IntPtr Handle => IntPtr.Zero;

        public static IntPtr NewString(string text) => text == null ? IntPtr.Zero : JavaVm.NewRef(text);

        public static string GetString(IntPtr handle, JniHandleOwnership transfer)
        {
            var text = JavaVm.Target(handle)?.ToString();
            // Any transfer other than DoNotTransfer goes through DeleteLocalRef here, even
            // TransferGlobalRef, where Xamarin.Android deletes a global reference.
            if (transfer != JniHandleOwnership.DoNotTransfer)
            {
                DeleteLocalRef(handle);
            }
            return text;
        }

        public static void DeleteLocalRef(IntPtr handle) => JavaVm.DeleteRef(handle);
    }

    public static class JNINativeWrapper
    {
        // Xamarin wraps the delegate to turn managed exceptions into Java ones; here it is the delegate.
        public static Delegate CreateDelegate(Delegate dlg) => dlg ?? throw new ArgumentNullException(nameof(dlg));
    }

    public static class TypeManager
    {
        // Java types are found by handle in JavaVm, so package registrations have nothing to add.
        public static void RegisterPackages(string[] packageNames, Converter<string, Type>[] lookups)
        {
        }

        // mappings hold "java/type/Name:Managed.Type, Assembly" entries.
        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            string prefix = javaType + ":";
            foreach (var mapping in mappings)
            {
                if (mapping.StartsWith(prefix, StringComparison.Ordinal))
                {
                    return mapping.Substring(prefix.Length);
                }
            }
            return null;
        }
    }
}
