// Stand-in for the Android platform: android.content (Context, ContextWrapper, Intent, IntentFilter,
// BroadcastReceiver, SharedPreferences, ComponentName, ContentResolver, dialog interfaces).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content.PM;
using Android.Content.Res;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Newtonsoft.Json.Linq;

namespace Android.Content
{
    // Every context shares the one app and device (Android.Host.Device).
    public class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string AudioService = "audio";
        public const string ConnectivityService = "connectivity";
        public const string InputMethodService = "input_method";
        public const string LayoutInflaterService = "layout_inflater";
        public const string LocationService = "location";
        public const string NotificationService = "notification";
        public const string PowerService = "power";
        public const string TelephonyService = "phone";
        public const string WifiService = "wifi";
        public const string WindowService = "window";

        public virtual string PackageName => Device.PackageName;
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public virtual Resources Resources => AppResources.Instance;
        public virtual PackageManager PackageManager => PackageManager.Instance;
        public virtual ApplicationInfo ApplicationInfo => PackageManager.GetApplicationInfo(PackageName, 0);
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        public virtual Java.IO.File CacheDir => Device.Dir("cache");
        public virtual Java.IO.File FilesDir => Device.Dir("files");
        public virtual Java.IO.File ExternalCacheDir => Device.Dir("sdcard/Android/data/" + PackageName + "/cache");
        public virtual Java.Util.Concurrent.IExecutor MainExecutor => Device.MainExecutor;

        public string GetString(int resId) => Resources.GetString(resId);

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Get(name);

        public virtual Java.Lang.Object GetSystemService(string name) => Device.SystemService(this, name);

        public virtual void StartActivity(Intent intent) => Device.StartActivity(this, intent, -1);

        public virtual ComponentName StartService(Intent service) => Device.StartService(service);

        /// <summary>
        /// This always returns null, even where Android would return the last matching sticky
        /// broadcast.
        /// </summary>
        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Device.Receivers.Add((receiver, filter, this));
            return null;
        }

        /// <summary>
        /// Removing a receiver that was never registered does nothing here, whereas Android throws
        /// IllegalArgumentException.
        /// </summary>
        public virtual void UnregisterReceiver(BroadcastReceiver receiver) => Device.Receivers.RemoveAll(r => r.Receiver == receiver);

        /// <summary>
        /// This returns the same context and ignores the given configuration, while Android returns
        /// a new context that applies it.
        /// </summary>
        public virtual Context CreateConfigurationContext(Configuration overrideConfiguration) => this;

        public virtual Context CreateDisplayContext(Display display) => this;

        public Permission CheckSelfPermission(string permission) => Device.Granted(permission) ? Permission.Granted : Permission.Denied;
    }

    public class ContextWrapper : Context
    {
        Context baseContext;

        public ContextWrapper(Context @base)
        {
            baseContext = @base;
        }

        /// <summary>
        /// When no base was given, this returns the wrapper itself, whereas Android returns null.
        /// </summary>
        public Context BaseContext => baseContext ?? this;

        protected virtual void AttachBaseContext(Context @base) => baseContext = @base;

        internal void Attach(Context @base) => AttachBaseContext(@base);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter : Java.Lang.Object
    {
        public IntentFilter(string action)
        {
            Action = action;
        }

        internal string Action { get; }
    }

    public sealed class ComponentName : Java.Lang.Object
    {
        public ComponentName(string pkg, string cls)
        {
            Name = pkg + "/" + cls;
        }

        public ComponentName(Context pkg, Type cls) : this(Device.PackageName, cls.FullName)
        {
            Type = cls;
        }

        internal string Name { get; }
        internal Type Type { get; }

        /// <summary>
        /// This gives the bare "package/class" form, while Android's ToString wraps it as
        /// ComponentInfo{package/class}.
        /// </summary>
        public override string ToString() => Name;
    }

    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        internal Bundle RawExtras;
        string categories = "";

        public Intent()
        {
        }

        public Intent(string action, Android.Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, type);
        }

        public Intent(Intent o)
        {
            (Action, Data, Type, Flags, Component, categories) = (o.Action, o.Data, o.Type, o.Flags, o.Component, o.categories);
            RawExtras = o.RawExtras == null ? null : new Bundle(o.RawExtras);
        }

        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public string DataString => Data?.ToString();
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        internal ComponentName Component { get; set; }
        public Bundle Extras => RawExtras == null ? null : new Bundle(RawExtras);

        Intent Set(Action change)
        {
            change();
            return this;
        }

        public Intent SetAction(string action) => Set(() => Action = action);
        public Intent SetData(Android.Net.Uri data) => SetDataAndType(data, null);
        public Intent SetType(string type) => SetDataAndType(null, type);
        public Intent SetDataAndType(Android.Net.Uri data, string type) => Set(() => (Data, Type) = (data, type));
        public Intent SetClassName(string packageName, string className) => Set(() => Component = new ComponentName(packageName, className));
        public Intent AddFlags(ActivityFlags flags) => Set(() => Flags |= flags);
        /// <summary>
        /// Categories are kept as one ";"-joined string, so a repeated category or a different
        /// order makes FilterEquals false. Android keeps them as a set, where neither matters.
        /// </summary>
        public Intent AddCategory(string category) => Set(() => categories += category + ";");

        Intent Put(string name, object value) => Set(() => (RawExtras ??= new Bundle()).Put(name, value));

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable[] value) => Put(name, value);

        public Intent PutExtras(Intent src) => Set(() => (RawExtras ??= new Bundle()).PutAll(src.RawExtras ?? new Bundle()));

        public string GetStringExtra(string name) => RawExtras?.GetString(name);

        public int GetIntExtra(string name, int defaultValue) => RawExtras == null ? defaultValue : RawExtras.GetInt(name, defaultValue);

        /// <summary>
        /// This never returns null. With no component it names the system resolver, whereas Android
        /// returns null when no activity handles the intent.
        /// </summary>
        public ComponentName ResolveActivity(PackageManager pm) => Component ?? new ComponentName("android", "com.android.internal.app.ResolverActivity");

        public static Intent CreateChooser(Intent target, string title) =>
            new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);

        // As for PendingIntents: the same action, data, type, component and categories.
        public bool FilterEquals(Intent other) =>
            Action == other.Action && Data?.ToString() == other.Data?.ToString() && Type == other.Type
            && Component?.ToString() == other.Component?.ToString() && categories == other.categories;

        public int DescribeContents() => 0;

        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.WriteValue(this);

        public override string ToString() => Device.Describe(this);
    }

    public interface ISharedPreferences : IJavaObject
    {
        string GetString(string key, string defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        bool GetBoolean(string key, bool defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
    }

    // A JSON file per name in the app's data folder (shared_prefs/<name>.json); an editor's changes
    // apply together on Commit.
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> open = new Dictionary<string, SharedPreferences>();
        readonly string file;
        readonly JObject values;

        SharedPreferences(string file)
        {
            this.file = file;
            values = System.IO.File.Exists(file) ? JObject.Parse(System.IO.File.ReadAllText(file)) : new JObject();
        }

        internal static SharedPreferences Get(string name)
        {
            lock (open)
            {
                var path = Path.Combine(Device.Dir("shared_prefs").Path, name + ".json");
                return open.TryGetValue(path, out var prefs) ? prefs : open[path] = new SharedPreferences(path);
            }
        }

        T Read<T>(string key, T defValue)
        {
            lock (values)
            {
                var token = values[key];
                // Json.NET converts a stored value to the requested type, so an int can be read
                // back as a string. Android throws ClassCastException on a type mismatch.
                return token == null || token.Type == JTokenType.Null ? defValue : token.ToObject<T>();
            }
        }

        public string GetString(string key, string defValue) => Read(key, defValue);
        public int GetInt(string key, int defValue) => Read(key, defValue);
        public long GetLong(string key, long defValue) => Read(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);

        public ISharedPreferencesEditor Edit() => new Editor(this);

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences prefs;
            readonly List<Action<JObject>> changes = new List<Action<JObject>>();

            public Editor(SharedPreferences prefs)
            {
                this.prefs = prefs;
            }

            ISharedPreferencesEditor Change(Action<JObject> change)
            {
                changes.Add(change);
                return this;
            }

            public ISharedPreferencesEditor PutString(string key, string value) => Change(v => v[key] = value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Change(v => v[key] = value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Change(v => v[key] = value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Change(v => v[key] = value);
            public ISharedPreferencesEditor Remove(string key) => Change(v => v.Remove(key));

            /// <summary>
            /// This returns true, and a failed write throws instead, unlike Android, which returns
            /// false.
            /// </summary>
            public bool Commit()
            {
                lock (prefs.values)
                {
                    changes.ForEach(c => c(prefs.values));
                    changes.Clear();
                    System.IO.File.WriteAllText(prefs.file, prefs.values.ToString());
                }
                return true;
            }
        }
    }

    public enum FileCreationMode
    {
        Private = 0
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        ClearTop = 0x04000000
    }

    public class ActivityNotFoundException : Java.Lang.RuntimeException
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }

    public sealed class ContentValues : Java.Lang.Object
    {
        /// <summary>
        /// The value is dropped here. Android stores it for the later insert.
        /// </summary>
        public void Put(string key, string value)
        {
        }
    }

    // No content providers here (the media store): queries and inserts find nothing.
    public class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();

        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder) => null;

        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values) => null;
    }

    public interface IDialogInterface : IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnClickListener : IJavaObject
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public interface IDialogInterfaceOnKeyListener : IJavaObject
    {
        bool OnKey(IDialogInterface dialog, Keycode keyCode, KeyEvent e);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}
