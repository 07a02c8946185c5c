// Stand-in for the Android platform: android.os (Bundle, Build, Handler, AsyncTask, Parcel,
// SystemClock, PowerManager, Environment).
using System;
using System.Collections.Generic;
using Android.Host;
using Android.Runtime;

namespace Android.OS
{
    // Typed values: a getter of another type than was put finds the default, as on Android.
    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        internal readonly Dictionary<string, object> Map = new Dictionary<string, object>();

        public Bundle()
        {
        }

        public Bundle(Bundle b)
        {
            PutAll(b);
        }

        internal void Put(string key, object value) => Map[key] = value;

        internal void PutAll(Bundle bundle)
        {
            foreach (var entry in bundle.Map)
            {
                Map[entry.Key] = entry.Value;
            }
        }

        T Get<T>(string key, T defaultValue) => Map.TryGetValue(key, out var v) && v is T t ? t : defaultValue;

        public string GetString(string key) => Get<string>(key, null);
        public int GetInt(string key) => Get(key, 0);
        public int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        internal IParcelable GetParcelable(string key) => Get<IParcelable>(key, null);

        public int DescribeContents() => 0;

        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.WriteValue(this);
    }

    public interface IParcelable : IJavaObject
    {
        int DescribeContents();
        void WriteToParcel(Parcel dest, ParcelableWriteFlags flags);
    }

    public interface IParcelableCreator : IJavaObject
    {
        Java.Lang.Object CreateFromParcel(Parcel source);
        Java.Lang.Object[] NewArray(int size);
    }

    [Flags]
    public enum ParcelableWriteFlags
    {
        None = 0
    }

    // Values read back in the order written.
    public sealed class Parcel : Java.Lang.Object
    {
        readonly Queue<object> values = new Queue<object>();

        internal void WriteValue(object value) => values.Enqueue(value);

        public void WriteString(string val) => values.Enqueue(val);
        public void WriteInt(int val) => values.Enqueue(val);
        public string ReadString() => values.Count > 0 ? values.Dequeue() as string : null;
        public int ReadInt() => values.Count > 0 && values.Dequeue() is int i ? i : 0;
    }

    public interface IBinder : IJavaObject
    {
    }

    public enum BuildVersionCodes
    {
        Kitkat = 19,
        Lollipop = 21,
        O = 26,
        UpsideDownCake = 34
    }

    // A recent phone: a Pixel 7 on Android 14 (the host may set an older SDK level).
    public static class Build
    {
        public static string Model => "Pixel 7";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.UpsideDownCake;
            public static string Sdk => ((int)SdkInt).ToString();
            /// <summary>
            /// This stays "14" even when the host lowers SdkInt; on a device, both name the same
            /// Android version.
            /// </summary>
            public static string Release => "14";
        }
    }

    // Posts to the main thread's queue (Android.Host.Os).
    public class Handler : Java.Lang.Object
    {
        public bool PostDelayed(Action action, long delayMillis)
        {
            Os.PostDelayed(action, delayMillis);
            // This always returns true here; Android returns false when the target thread's looper
            // is quitting.
            return true;
        }

        public bool PostAtTime(Action action, long uptimeMillis) => PostDelayed(action, uptimeMillis - SystemClock.UptimeMillis());
    }

    public static class SystemClock
    {
        public static long UptimeMillis() => System.Environment.TickCount64;
    }

    public abstract class AsyncTask : Java.Lang.Object
    {
        public static Java.Util.Concurrent.IExecutor ThreadPoolExecutor { get; } = new WorkerExecutor();

        sealed class WorkerExecutor : Java.Lang.Object, Java.Util.Concurrent.IExecutor
        {
            public void Execute(Java.Lang.IRunnable command) => Os.Background(command.Run);
        }

        protected virtual void OnPostExecute(Java.Lang.Object result)
        {
        }
    }

    // RunInBackground on a worker thread, then OnPostExecute on the main thread.
    public abstract class AsyncTask<TParams, TProgress, TResult> : AsyncTask
    {
        protected abstract TResult RunInBackground(params TParams[] @params);

        protected virtual void OnPostExecute(TResult result)
        {
        }

        /// <summary>
        /// The same instance can run again here; Android throws IllegalStateException when a task
        /// is executed a second time.
        /// </summary>
        public AsyncTask<TParams, TProgress, TResult> Execute(params TParams[] @params)
        {
            Os.Background(() =>
            {
                try
                {
                    var result = RunInBackground(@params);
                    Os.Post(() => OnPostExecute(result));
                }
                catch (Exception ex)
                {
                    Os.Crash(ex);
                }
            });
            return this;
        }
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory => Device.Dir("sdcard");
    }

    public sealed class PowerManager : Java.Lang.Object
    {
        /// <summary>
        /// The package name is ignored here; Android answers for the named package.
        /// </summary>
        public bool IsIgnoringBatteryOptimizations(string packageName) => Device.IgnoringBatteryOptimizations;
    }
}
