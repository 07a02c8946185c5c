// Stand-in for the Android platform: Java.Interop, the JNI surface of generated bindings over a small
// managed "Java side": references are handles in a table, classes keep their static fields, and
// calls into Java go to a managed peer's marshal delegate, to the Java code a library on the class
// path holds (JniType.Code), or, where neither is, are shown.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Host;
using Android.Runtime;

namespace Java.Interop
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class ExportFieldAttribute : Attribute
    {
        public ExportFieldAttribute(string name)
        {
        }
    }

    public enum JniObjectReferenceType
    {
        Invalid = 0,
        Local = 1,
        Global = 2,
        WeakGlobal = 3
    }

    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle, JniObjectReferenceType type = JniObjectReferenceType.Invalid)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }

    public struct JniArgumentValue
    {
        readonly IntPtr l;

        public JniArgumentValue(IntPtr value)
        {
            l = value;
        }

        public IntPtr Value => l;
    }

    // The Java side: the handle table. A handle's target is a managed peer (Java.Lang.Object),
    // a Java string, a Java class (JniType), or a bare Java instance not yet bound to its peer.
    public static class JavaVm
    {
        static readonly Dictionary<IntPtr, object> refs = new Dictionary<IntPtr, object>();
        // The Java code's instance behind a managed peer, by the peer's handle.
        static readonly Dictionary<IntPtr, object> instances = new Dictionary<IntPtr, object>();
        static long next = 0x1000;

        public static IntPtr NewRef(object target)
        {
            lock (refs)
            {
                var handle = new IntPtr(next += 4);
                refs[handle] = target;
                return handle;
            }
        }

        public static object Target(IntPtr handle)
        {
            lock (refs)
            {
                return handle != IntPtr.Zero && refs.TryGetValue(handle, out var target) ? target : null;
            }
        }

        public static void Bind(IntPtr handle, object target)
        {
            lock (refs)
            {
                refs[handle] = target;
            }
        }

        // A peer's own handle lives as long as the peer; other references go when deleted.
        public static void DeleteRef(IntPtr handle)
        {
            lock (refs)
            {
                if (refs.TryGetValue(handle, out var target) && !(target is IJavaObject peer && peer.Handle == handle))
                {
                    refs.Remove(handle);
                }
            }
        }

        // Java calling a method of the object behind handle. A managed peer that overrides the
        // registered method answers through its marshal delegate; otherwise its Java code runs, or,
        // where it isn't here, the call is shown.
        public static object CallMethod(IntPtr handle, string name, string signature, params IntPtr[] args)
        {
            var peer = Target(handle) as Java.Lang.Object;
            var marshal = peer == null ? null : FindMarshal(peer.GetType(), name, signature);
            if (marshal == null)
            {
                if (peer == null || !Run(peer.JniPeerMembers.JniPeerType, peer, name, args, out var result))
                {
                    Show(peer?.JniPeerMembers.JniPeerTypeName ?? Target(handle)?.ToString() ?? "null", name, signature, args);
                    return null;
                }
                return result;
            }
            var call = new object[] { JNIEnv.Handle, handle }.Concat(args.Cast<object>()).ToArray();
            return marshal.DynamicInvoke(call);
        }

        static Delegate FindMarshal(Type type, string name, string signature)
        {
            const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var method in t.GetMethods(all))
                {
                    var reg = method.GetCustomAttribute<RegisterAttribute>(false);
                    if (reg == null || reg.Name != name || reg.Signature != signature || string.IsNullOrEmpty(reg.Connector))
                    {
                        continue;
                    }
                    // Registered only when the managed type overrides the Java method.
                    var impl = type.GetMethod(method.Name, all & ~BindingFlags.DeclaredOnly, null, method.GetParameters().Select(p => p.ParameterType).ToArray(), null);
                    if (impl == null || impl.DeclaringType == t)
                    {
                        return null;
                    }
                    var connector = t.GetMethod(reg.Connector.Split(':')[0], all);
                    return connector?.Invoke(null, null) as Delegate;
                }
            }
            return null;
        }

        // Runs the Java code of a method (of a class, or of self's Java instance) or, with name
        // "<init>", of a constructor; answers false where no library holds that code.
        internal static bool Run(JniType type, Java.Lang.Object self, string name, IntPtr[] args, out object result)
        {
            result = null;
            object instance = null;
            if (type.Code == null || self != null && !TryInstance(self.Handle, out instance))
            {
                return false;
            }
            var values = args.Select(a => Target(a) is Java.Lang.Boxed<Java.Lang.Throwable> t ? t.Value : Target(a)).ToArray();
            const BindingFlags unwrapped = BindingFlags.DoNotWrapExceptions | BindingFlags.Public;
            if (name == "<init>")
            {
                result = Activator.CreateInstance(type.Code, unwrapped | BindingFlags.Instance, null, values, null);
                return true;
            }
            var method = type.Code.GetMethods(BindingFlags.Public | (self == null ? BindingFlags.Static : BindingFlags.Instance))
                .FirstOrDefault(m => m.Name == char.ToUpperInvariant(name[0]) + name.Substring(1) && m.GetParameters().Length == values.Length);
            result = method?.Invoke(instance, unwrapped, null, values, null);
            return method != null;
        }

        static bool TryInstance(IntPtr handle, out object instance)
        {
            lock (refs)
            {
                return instances.TryGetValue(handle, out instance);
            }
        }

        internal static IntPtr NewInstance(JniType type, IntPtr[] args)
        {
            var handle = NewRef(type);
            if (Run(type, null, "<init>", args, out var instance))
            {
                lock (refs)
                {
                    instances[handle] = instance;
                }
            }
            return handle;
        }

        internal static unsafe IntPtr[] Args(string signature, JniArgumentValue* args)
        {
            int count = ParameterCount(signature);
            var list = new IntPtr[count];
            for (int i = 0; i < count && args != null; i++)
            {
                list[i] = args[i].Value;
            }
            return list;
        }

        static int ParameterCount(string signature)
        {
            int count = 0;
            for (int i = signature.IndexOf('(') + 1; i > 0 && i < signature.Length && signature[i] != ')'; i++)
            {
                while (signature[i] == '[')
                {
                    i++;
                }
                if (signature[i] == 'L')
                {
                    i = signature.IndexOf(';', i);
                }
                count++;
            }
            return count;
        }

        internal static void Show(string type, string member, string signature, IntPtr[] args)
        {
            var values = args.Select(a => a == IntPtr.Zero ? "null" : Describe(Target(a)));
            Os.Show($"Java {type}.{member}{signature} ({string.Join(", ", values)}): no Java code");
        }

        static string Describe(object target) => target is string s ? "\"" + s + "\"" : target is Java.Lang.Boxed<Java.Lang.Throwable> t ? t.Value.GetType().Name : target?.GetType().Name ?? "?";
    }

    public class JniType
    {
        static readonly Dictionary<string, JniType> classes = new Dictionary<string, JniType>();

        readonly Lazy<Type> code;

        JniType(string name)
        {
            Name = name;
            PeerReference = new JniObjectReference(JavaVm.NewRef(this), JniObjectReferenceType.Global);
            code = new Lazy<Type>(() => FindCode(name));
        }

        public string Name { get; }
        public JniObjectReference PeerReference { get; }
        internal Type ManagedType { get; set; }
        internal Dictionary<string, IntPtr> StaticFields { get; } = new Dictionary<string, IntPtr>();

        // The class's Java code, where a library on the class path holds it (as a binding library
        // carries its jar): a .NET type named as the Java class, in an assembly named as its package.
        internal Type Code => code.Value;

        static Type FindCode(string name)
        {
            var slash = name.LastIndexOf('/');
            try
            {
                return slash < 0 ? null : Assembly.Load(name.Substring(0, slash).Replace('/', '.')).GetType(name.Replace('/', '.').Replace('$', '+'));
            }
            catch (System.IO.IOException)
            {
                return null;
            }
        }

        public static JniType Get(string name)
        {
            lock (classes)
            {
                if (!classes.TryGetValue(name, out var type))
                {
                    classes[name] = type = new JniType(name);
                }
                return type;
            }
        }

        // A class the Java side has loaded (one whose binding has been used), or null.
        internal static JniType Find(string name)
        {
            lock (classes)
            {
                return classes.TryGetValue(name, out var type) ? type : null;
            }
        }

        public override string ToString() => Name;
    }

    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            JniPeerType = JniType.Get(jniPeerTypeName);
            JniPeerType.ManagedType ??= managedPeerType;
            InstanceMethods = new JniInstanceMethods(this);
            StaticMethods = new JniStaticMethods(this);
            StaticFields = new JniStaticFields(this);
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType { get; }
        public JniInstanceMethods InstanceMethods { get; }
        public JniStaticMethods StaticMethods { get; }
        public JniStaticFields StaticFields { get; }

        internal static (string Name, string Signature) Split(string encodedMember)
        {
            int dot = encodedMember.IndexOf('.');
            return (encodedMember.Substring(0, dot), encodedMember.Substring(dot + 1));
        }
    }

    public abstract class JniPeerPart
    {
        protected readonly JniPeerMembers members;

        internal JniPeerPart(JniPeerMembers members)
        {
            this.members = members;
        }
    }

    public sealed class JniInstanceMethods : JniPeerPart
    {
        internal JniInstanceMethods(JniPeerMembers members) : base(members)
        {
        }

        // A new Java instance of the class (or of the Java wrapper of a managed subclass); the Java
        // constructor runs where the class's code is here.
        public unsafe JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters)
        {
            return new JniObjectReference(JavaVm.NewInstance(members.JniPeerType, JavaVm.Args(constructorSignature, parameters)), JniObjectReferenceType.Local);
        }

        // Binds the new instance to its managed peer.
        public unsafe void FinishCreateInstance(string constructorSignature, Java.Lang.Object self, JniArgumentValue* parameters)
        {
            JavaVm.Bind(self.Handle, self);
        }

        // A call from managed code reaches the Java class's own method (not a managed override).
        public unsafe void InvokeVirtualVoidMethod(string encodedMember, Java.Lang.Object self, JniArgumentValue* parameters)
        {
            var (name, signature) = JniPeerMembers.Split(encodedMember);
            var args = JavaVm.Args(signature, parameters);
            if (!JavaVm.Run(members.JniPeerType, self, name, args, out _))
            {
                JavaVm.Show(members.JniPeerTypeName, name, signature, args);
            }
        }
    }

    public sealed class JniStaticMethods : JniPeerPart
    {
        internal JniStaticMethods(JniPeerMembers members) : base(members)
        {
        }

        public unsafe void InvokeVoidMethod(string encodedMember, JniArgumentValue* parameters) => Invoke(encodedMember, parameters);

        public unsafe bool InvokeBooleanMethod(string encodedMember, JniArgumentValue* parameters) => Invoke(encodedMember, parameters) is true;

        unsafe object Invoke(string encodedMember, JniArgumentValue* parameters)
        {
            var (name, signature) = JniPeerMembers.Split(encodedMember);
            var args = JavaVm.Args(signature, parameters);
            if (!JavaVm.Run(members.JniPeerType, null, name, args, out var result))
            {
                JavaVm.Show(members.JniPeerTypeName, name, signature, args);
            }
            return result;
        }
    }

    // Static fields per class and name; values are held as the Java side's own references.
    public sealed class JniStaticFields : JniPeerPart
    {
        internal JniStaticFields(JniPeerMembers members) : base(members)
        {
        }

        public JniObjectReference GetObjectValue(string encodedMember)
        {
            var fields = members.JniPeerType.StaticFields;
            lock (fields)
            {
                var target = fields.TryGetValue(encodedMember, out var held) ? JavaVm.Target(held) : null;
                return new JniObjectReference(target == null ? IntPtr.Zero : JavaVm.NewRef(target), JniObjectReferenceType.Local);
            }
        }

        public void SetValue(string encodedMember, JniObjectReference value)
        {
            var fields = members.JniPeerType.StaticFields;
            lock (fields)
            {
                if (fields.TryGetValue(encodedMember, out var held))
                {
                    JavaVm.DeleteRef(held);
                }
                var target = JavaVm.Target(value.Handle);
                fields[encodedMember] = target == null ? IntPtr.Zero : JavaVm.NewRef(target);
            }
        }
    }
}
