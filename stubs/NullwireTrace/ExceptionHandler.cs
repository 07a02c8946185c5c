// Replacement for the Java library com.nullwire.trace that 001_Com binds (outside code that no
// registry serves): its Java code, to which the Android stand-in's JNI hands the bindings' calls.
// Written from the bindings' own members and names; G's static fields stay on the Java side.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Java.Interop;
using Thread = Java.Lang.Thread;

namespace com.nullwire.trace
{
    // Saves the stack traces of uncaught exceptions in the app's files folder and sends them to G.URL.
    public class ExceptionHandler : Java.Lang.Object
    {
        static readonly HttpClient client = new HttpClient();

        // Fills G from the context and puts a DefaultExceptionHandler round the default handler;
        // answers whether traces saved by an earlier crash wait.
        public static bool Register(Context context)
        {
            G.FilesPath = context.FilesDir.AbsolutePath;
            G.AppPackage = context.PackageName;
            G.AppVersion = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
            G.PhoneModel = Build.Model;
            G.AndroidVersion = Build.VERSION.Release;
            var current = Thread.DefaultUncaughtExceptionHandler;
            if (!(current is DefaultExceptionHandler))
            {
                Thread.DefaultUncaughtExceptionHandler = new DefaultExceptionHandler(current);
            }
            return StackTraces().Any();
        }

        public static void Register(Context context, string url)
        {
            G.Url = url;
            Register(context);
            SubmitStackTraces();
        }

        // Posts each waiting trace to G.URL, removing it once the server took it; the rest wait
        // for the next time.
        public static void SubmitStackTraces()
        {
            foreach (var file in StackTraces())
            {
                var name = Path.GetFileName(file);
                var form = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["package_name"] = G.AppPackage,
                    ["package_version"] = name.Substring(0, name.LastIndexOf('-')),
                    ["phone_model"] = G.PhoneModel,
                    ["android_version"] = G.AndroidVersion,
                    ["stacktrace"] = File.ReadAllText(file)
                });
                try
                {
                    using (var response = client.PostAsync(G.Url, form).GetAwaiter().GetResult())
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            File.Delete(file);
                        }
                    }
                }
                catch (HttpRequestException e)
                {
                    Log.Warn("ExceptionHandler", "Could not send " + name + ": " + e.Message);
                    return;
                }
            }
        }

        // Saved as "<app version>-<id>.stacktrace".
        internal static string[] StackTraces() =>
            Directory.Exists(G.FilesPath) ? Directory.GetFiles(G.FilesPath, "*.stacktrace") : new string[0];
    }

    // Saves an uncaught exception's stack trace in G.FILES_PATH, then hands it on to the handler
    // it was made with.
    public class DefaultExceptionHandler : Java.Lang.Object, Thread.IUncaughtExceptionHandler
    {
        readonly Thread.IUncaughtExceptionHandler next;

        public DefaultExceptionHandler(Thread.IUncaughtExceptionHandler next)
        {
            this.next = next;
        }

        public void UncaughtException(Thread t, Java.Lang.Throwable e)
        {
            File.WriteAllText(Path.Combine(G.FilesPath, G.AppVersion + "-" + Guid.NewGuid().ToString("N") + ".stacktrace"), e.ToString());
            next?.UncaughtException(t, e);
        }
    }

    // G's static fields, held by the Java side's class.
    public class G : Java.Lang.Object
    {
        static readonly JniPeerMembers members = new JniPeerMembers("com/nullwire/trace/G", typeof(G));

        public static string AndroidVersion { get => Get("ANDROID_VERSION"); set => Set("ANDROID_VERSION", value); }
        public static string AppPackage { get => Get("APP_PACKAGE"); set => Set("APP_PACKAGE", value); }
        public static string AppVersion { get => Get("APP_VERSION"); set => Set("APP_VERSION", value); }
        public static string FilesPath { get => Get("FILES_PATH"); set => Set("FILES_PATH", value); }
        public static string PhoneModel { get => Get("PHONE_MODEL"); set => Set("PHONE_MODEL", value); }
        public static string Url { get => Get("URL"); set => Set("URL", value); }

        static string Get(string field) =>
            JNIEnv.GetString(members.StaticFields.GetObjectValue(field + ".Ljava/lang/String;").Handle, JniHandleOwnership.TransferLocalRef);

        static void Set(string field, string value)
        {
            var text = JNIEnv.NewString(value);
            members.StaticFields.SetValue(field + ".Ljava/lang/String;", new JniObjectReference(text));
            JNIEnv.DeleteLocalRef(text);
        }
    }
}
