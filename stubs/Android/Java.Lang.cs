// Stand-in for the Android platform: java.lang (Object, Throwable and exceptions, Thread, Class,
// String, Integer, Boolean, Math, JavaSystem, Runtime).
using System;
using System.Reflection;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    [Register("java/lang/Object", DoNotGenerateAcw = true)]
    public class Object : IJavaObject
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Object", typeof(Object));

        IntPtr handle;
        readonly bool ownInstance;

        // A managed object made here is also its own Java instance; it gets its handle when first asked.
        public Object()
        {
            ownInstance = true;
        }

        public Object(IntPtr javaReference, JniHandleOwnership transfer)
        {
            if (javaReference != IntPtr.Zero)
            {
                SetHandle(javaReference, transfer);
            }
        }

        public IntPtr Handle
        {
            get
            {
                if (handle == IntPtr.Zero && ownInstance)
                {
                    lock (this)
                    {
                        if (handle == IntPtr.Zero)
                        {
                            SetHandle(JavaVm.NewRef(this), JniHandleOwnership.TransferLocalRef);
                        }
                    }
                }
                return handle;
            }
        }

        public virtual JniPeerMembers JniPeerMembers => _members;

        protected virtual IntPtr ThresholdClass => JniPeerMembers.JniPeerType.PeerReference.Handle;

        protected virtual Type ThresholdType => JniPeerMembers.ManagedPeerType;

        public Class Class => Class.FromType(GetType());

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            handle = value;
            if (value != IntPtr.Zero)
            {
                JavaVm.Bind(value, this);
            }
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            return GetObject<T>(handle, transfer);
        }

        // The managed peer of a Java reference; a Java instance without one gets a peer of type T.
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            var target = JavaVm.Target(handle);
            if (target == null || target is T)
            {
                return target as T;
            }
            if (target is Boxed<Throwable> thrown && thrown.Value is T throwable)
            {
                return throwable;
            }
            const BindingFlags any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var peer = (T)Activator.CreateInstance(typeof(T), any, null, new object[] { handle, transfer }, null);
            return peer;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This is empty in the stub, so the handle stays bound, while in Xamarin.Android disposing
        /// a peer releases its Java reference.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// The .NET type's full name is used here, where Java prints the Java class name, such as
        /// java.lang.Object.
        /// </summary>
        public override string ToString() => GetType().FullName + "@" + GetHashCode().ToString("x");

        // Java arrays (e.g. a Uri[] handed to a value callback) travel as Boxed<Object[]>.
        public static implicit operator Object(Object[] value) => value == null ? null : new Boxed<Object[]>(value);

        public static explicit operator Object(Throwable value) => value == null ? null : new Boxed<Throwable>(value);
    }

    // A .NET value held as a Java object (Java strings, arrays, throwables).
    public class Boxed<T> : Object
    {
        public Boxed(T value)
        {
            Value = value;
        }

        public T Value { get; }

        public override string ToString() => Value?.ToString();
    }

    public interface ICharSequence : IJavaObject
    {
    }

    public sealed class String : Boxed<string>, ICharSequence
    {
        public String(string value) : base(value)
        {
        }
    }

    public static class Integer
    {
        public static int ParseInt(string text)
        {
            if (!int.TryParse(text, System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out int value))
            {
                throw new NumberFormatException("For input string: \"" + text + "\"");
            }
            return value;
        }
    }

    public static class Boolean
    {
        public static bool ParseBoolean(string text) => string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
    }

    public sealed class Void : Object
    {
    }

    // Java's throwables are .NET exceptions, so the app's catch blocks see them.
    public class Throwable : System.Exception, IJavaObject
    {
        IntPtr handle;

        public Throwable()
        {
        }

        public Throwable(string message) : base(message)
        {
        }

        public Throwable(Throwable cause) : base(cause?.ToString(), cause)
        {
        }

        public IntPtr Handle => handle != IntPtr.Zero ? handle : handle = JavaVm.NewRef(this);

        public void PrintStackTrace() => Console.Error.WriteLine(this);

        public void Dispose()
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message) : base(message)
        {
        }

        public Exception(Throwable cause) : base(cause)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string message) : base(message)
        {
        }

        public RuntimeException(Throwable cause) : base(cause)
        {
        }
    }

    public class Error : Throwable
    {
    }

    public class OutOfMemoryError : Error
    {
    }

    public class NullPointerException : RuntimeException
    {
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }

    public class NumberFormatException : IllegalArgumentException
    {
        public NumberFormatException(string message) : base(message)
        {
        }
    }

    // Thrown when a class, field or method isn't there (Java's ClassNotFound/NoSuchField/... exceptions).
    public class ReflectiveOperationException : Exception
    {
        public ReflectiveOperationException(string message) : base(message)
        {
        }
    }

    public class ClassNotFoundException : ReflectiveOperationException
    {
        public ClassNotFoundException(string message) : base(message)
        {
        }
    }

    public class InterruptedException : Exception
    {
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public sealed class Runnable : Object, IRunnable
    {
        readonly Action handler;

        public Runnable(Action handler)
        {
            this.handler = handler;
        }

        public void Run() => handler();
    }

    // The Java view of a thread.
    [Register("java/lang/Thread", DoNotGenerateAcw = true)]
    public class Thread : Object
    {
        [Register("java/lang/Thread$UncaughtExceptionHandler", "", "")]
        public interface IUncaughtExceptionHandler : IJavaObject
        {
            void UncaughtException(Thread t, Throwable e);
        }

        [ThreadStatic]
        static Thread current;

        Thread()
        {
        }

        protected Thread(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// The name comes from the .NET thread and can be null, unlike Java, where a thread's name
        /// is never null.
        /// </summary>
        public static Thread CurrentThread() => current ??= new Thread { Name = System.Threading.Thread.CurrentThread.Name };

        // Gets each exception that nothing caught (Android.Host.Os.Crash).
        public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// A negative value goes to .NET's Thread.Sleep, which waits forever on -1 and throws
        /// ArgumentOutOfRangeException below that, unlike Java, which throws
        /// IllegalArgumentException.
        /// </summary>
        public static void Sleep(long millis)
        {
            try
            {
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis));
            }
            catch (System.Threading.ThreadInterruptedException)
            {
                throw new InterruptedException();
            }
        }
    }

    public sealed class Class : Object
    {
        Class(Type type)
        {
            Type = type;
        }

        public Type Type { get; }

        public string Name => Type.GetCustomAttribute<RegisterAttribute>(false)?.Name.Replace('/', '.') ?? Type.FullName;

        public static Class FromType(Type type) => new Class(type);

        // Only classes whose bindings have been used are loaded on this Java side.
        public static Class ForName(string className)
        {
            var type = JniType.Find(className.Replace('.', '/'))?.ManagedType;
            return type == null ? throw new ClassNotFoundException(className) : new Class(type);
        }

        const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public Reflect.Field GetDeclaredField(string name)
        {
            var field = Type.GetField(name, Members | BindingFlags.DeclaredOnly);
            return field == null ? throw new ReflectiveOperationException("No field " + name) : new Reflect.Field(field);
        }

        public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            var types = Array.ConvertAll(parameterTypes ?? new Class[0], c => c.Type);
            var method = Type.GetMethod(name, Members & ~BindingFlags.NonPublic, null, types, null);
            return method == null ? throw new ReflectiveOperationException("No method " + name) : new Reflect.Method(method);
        }

        public override string ToString() => "class " + Name;
    }

    public static class JavaSystem
    {
        public static long CurrentTimeMillis() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public static class Math
    {
        /// <summary>
        /// This gives .NET's result, which differs from Java's in edge cases: Java's pow returns
        /// NaN whenever the exponent is NaN, while .NET gives 1 for a base of 1.
        /// </summary>
        public static double Pow(double a, double b) => System.Math.Pow(a, b);

        public static double Sqrt(double a) => System.Math.Sqrt(a);
    }

    // The process's memory as Java's Runtime reports it.
    public sealed class Runtime : Object
    {
        static readonly Runtime runtime = new Runtime();

        Runtime()
        {
        }

        public static Runtime GetRuntime() => runtime;

        /// <summary>
        /// This reports the memory the .NET garbage collector sees as available, not the Java heap
        /// limit that Java's maxMemory reports.
        /// </summary>
        public long MaxMemory() => GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
    }
}
