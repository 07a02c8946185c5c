// Stand-in for the Android platform: the device around the app, which the host example drives: the
// activity stack and lifecycle, other apps on top, services, broadcasts, alarms, notifications,
// permissions, and the answers the person gives (biometric sensor, barcode camera, camera, GPS).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Biometric;
using Java.Util.Concurrent;
using Perm = Android.Content.PM.Permission;
using Settings = Android.Provider.Settings;

namespace Android.Host
{
    public static class Device
    {
        // An app other than this one (browser, dialer, camera, settings ...) on top of the stack.
        sealed class Other
        {
            public Intent Intent;
            public Activity Caller;
            public int RequestCode;
        }

        sealed class Alarm
        {
            public long At, Interval;
            public PendingIntent Operation;
        }

        sealed class PermissionRequest
        {
            public Activity Activity;
            public string[] Permissions;
            public int Code;
            public readonly HashSet<string> Answered = new HashSet<string>();
        }

        const string Overlay = "android.permission.SYSTEM_ALERT_WINDOW";
        static readonly string[] asked =
        {
            "ACCESS_COARSE_LOCATION", "ACCESS_FINE_LOCATION", "CAMERA", "POST_NOTIFICATIONS", "READ_MEDIA_IMAGES", "WRITE_EXTERNAL_STORAGE", "SYSTEM_ALERT_WINDOW"
        };

        static readonly List<object> stack = new List<object>();
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        static readonly List<Alarm> alarms = new List<Alarm>();
        static readonly Dictionary<int, Notification> notifications = new Dictionary<int, Notification>();
        static readonly List<PermissionRequest> permissionRequests = new List<PermissionRequest>();
        static readonly List<ILocationListener> locationListeners = new List<ILocationListener>();
        static readonly Dictionary<string, Java.Lang.Object> managers = new Dictionary<string, Java.Lang.Object>();
        static HashSet<string> granted = new HashSet<string>();
        static BiometricPrompt biometric;
        static TaskCompletionSource<ZXing.Result> scanner;
        static Assembly app;
        static string dataDir = Path.Combine(Path.GetTempPath(), "android-device");
        static int startId;

        internal static readonly List<Dialog> Dialogs = new List<Dialog>();
        internal static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> Receivers = new List<(BroadcastReceiver, IntentFilter, Context)>();
        internal static readonly IExecutor MainExecutor = new MainThreadExecutor();

        // How the phone is; the host may change these.
        public static bool Logcat { get; set; }
        public static bool Online { get; private set; } = true;
        public static bool IgnoringBatteryOptimizations { get; set; }
        public static int BiometricStatus { get; set; } = BiometricManager.BiometricSuccess;
        public static RingerMode RingerMode { get; set; } = RingerMode.Normal;
        public static string Country { get; set; }
        // Host names the phone's network resolves to an address on this machine (name -> "127.0.0.1:port").
        public static Dictionary<string, string> Hosts { get; } = new Dictionary<string, string>();
        public static bool LocationEnabled { get; set; } = true;
        public static Location LastLocation { get; private set; }
        public static Dictionary<string, string> InstalledPackages { get; } = new Dictionary<string, string>
        {
            ["com.android.chrome"] = "120.0.6099.144", ["com.google.android.apps.maps"] = "11.110.0", ["com.android.vending"] = "39.1.19"
        };

        public static HashSet<string> DisabledPackages { get; } = new HashSet<string>();

        // The page that the other app on top (a browser tab) was asked to open; null when none is.
        public static string OtherAppPage => (stack.LastOrDefault() as Other)?.Intent.Data?.ToString();

        public static string PackageName { get; private set; } = "app";
        public static string VersionName => Manifest(() => AppResources.VersionName) ?? "1.0";
        public static int VersionCode => Manifest(() => AppResources.VersionCode);
        public static string AndroidId => Hash("android_id").Substring(0, 16);
        public static string PushToken => "fcm-" + Hash("fcm_token");

        // The app's activity on top, null when another app or none is.
        public static Activity Current => stack.LastOrDefault() as Activity;

        // Sets the app up (package from its manifest, data in dataFolder) and starts its MainLauncher
        // activity, with the network up or down. The calling thread becomes the main thread.
        public static void Start(Assembly appAssembly, string dataFolder, bool online = true)
        {
            Os.BecomeMainThread();
            // A new phone each start: nothing runs, is set or is shown yet.
            stack.Clear(); services.Clear(); alarms.Clear(); notifications.Clear(); permissionRequests.Clear();
            locationListeners.Clear(); managers.Clear(); Dialogs.Clear(); Receivers.Clear(); Screen.Clear();
            biometric = null; scanner = null; Online = online;
            app = appAssembly;
            dataDir = Path.GetFullPath(dataFolder);
            // As on Android, the personal folder (HOME) is the app's files folder.
            System.Environment.SetEnvironmentVariable("HOME", Dir("files").Path);
            PackageName = Manifest(() => AppResources.PackageName) ?? app.GetName().Name.ToLowerInvariant();
            var file = Path.Combine(Dir(".").Path, "permissions.txt");
            granted = new HashSet<string>(System.IO.File.Exists(file) ? System.IO.File.ReadAllLines(file) : new string[0]);
            Application.Instance = new Application();
            Do(() => Launch(Launcher(null), null, -1));
        }

        // The back key: closes the barcode scanner, else goes to the top activity's dialog, else to
        // the app on top.
        public static void Back() => Do(() =>
        {
            if (scanner != null)
            {
                Scan(null);
                return;
            }
            var dialog = Dialogs.LastOrDefault(d => d.Context == stack.LastOrDefault());
            if (dialog != null)
            {
                if (dialog.KeyListener?.OnKey(dialog, Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back)) != true && dialog.Cancelable)
                {
                    dialog.Cancel();
                }
            }
            else if (stack.LastOrDefault() is Other other)
            {
                Return(other, Android.App.Result.Canceled, null);
            }
            else if (Current is Activity a)
            {
                a.BackTracking = false;
                a.OnKeyDown(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back));
                if (a.BackTracking)
                {
                    a.OnBackPressed();
                }
            }
        });

        // The person goes to the home screen, and comes back to the app (which starts if none runs).
        public static void Pause() => Do(() =>
        {
            Current?.StopNow();
            Os.Show("Home screen");
        });

        public static void Resume() => Do(() =>
        {
            if (!stack.OfType<Activity>().Any())
            {
                Launch(Launcher(null), null, -1);
            }
            Current?.ResumeNow();
        });

        public static void Restart()
        {
            Pause();
            Resume();
        }

        // The network comes or goes; CONNECTIVITY_ACTION goes to the registered receivers.
        public static void SetOnline(bool online) => Do(() =>
        {
            if (Online != online)
            {
                Online = online;
                Os.Show(online ? "Network connected" : "Network disconnected");
                SendBroadcast(new Intent(ConnectivityManager.ConnectivityAction));
            }
        });

        public static IList<string> Alarms() => alarms.OrderBy(a => a.At).Select(a => Time(a.At) + " " + a.Operation).ToList();

        // Delivers the alarms due by the time given (now when null): a service starts or an activity.
        // Repeating ones come again. Returns how many fired.
        public static int FireDueAlarms(DateTime? until = null)
        {
            long limit = new DateTimeOffset(until ?? DateTime.Now).ToUnixTimeMilliseconds();
            var due = alarms.Where(a => a.At <= limit).OrderBy(a => a.At).ToList();
            Do(() =>
            {
                foreach (var alarm in due)
                {
                    Os.Show("Alarm fires: " + Time(alarm.At) + " " + alarm.Operation);
                    if (alarm.Interval > 0)
                    {
                        alarm.At += ((limit - alarm.At) / alarm.Interval + 1) * alarm.Interval;
                    }
                    else
                    {
                        alarms.Remove(alarm);
                    }
                    Send(alarm.Operation);
                }
            });
            return due.Count;
        }

        // The phone restarts: the app, its alarms and notifications are gone; then BOOT_COMPLETED goes
        // to the receivers that the manifest gives it.
        public static void Boot() => Do(() =>
        {
            stack.OfType<Activity>().Reverse().ToList().ForEach(Close);
            stack.Clear();
            Dialogs.ToList().ForEach(d => d.Dismiss());
            Receivers.Clear();
            services.Clear();
            alarms.Clear();
            notifications.Clear();
            Os.Show("Device restarted");
            foreach (var type in Handlers("receiver", new Intent(Intent.ActionBootCompleted)))
            {
                SendBroadcast(new Intent(Intent.ActionBootCompleted) { Component = new ComponentName(Application.Instance, type) });
            }
        });

        // A tap on a notification or link: a new intent (extras, whole numbers as ints; data a URI or
        // null) to the activity whose manifest filter takes it, else a notification's to the launcher and
        // a link's nowhere: OnNewIntent when it runs, else it starts.
        public static void Tap(IDictionary<string, string> extras, string data = null) => Do(() =>
        {
            var intent = new Intent(data == null ? Intent.ActionMain : Intent.ActionView, data == null ? null : Android.Net.Uri.Parse(data));
            foreach (var extra in extras ?? new Dictionary<string, string>())
            {
                if (int.TryParse(extra.Value, out var number))
                {
                    intent.PutExtra(extra.Key, number);
                }
                else
                {
                    intent.PutExtra(extra.Key, extra.Value);
                }
            }
            var type = Handlers("activity", intent).FirstOrDefault();
            if (type == null && data != null)
            {
                Os.Show("No app opens " + data);
                return;
            }
            Launch(type == null ? Launcher(intent) : intent.AddFlags(ActivityFlags.NewTask), null, -1, type);
        });

        // The person taps a notification that is shown: its content intent is sent.
        public static bool TapNotification(int id)
        {
            if (!notifications.TryGetValue(id, out var n))
            {
                return false;
            }
            if ((n.Flags & NotificationFlags.AutoCancel) != 0)
            {
                notifications.Remove(id);
            }
            Do(() => Send(n.ContentIntent));
            return true;
        }

        // The app started for a result returns it. OK in the battery, overlay or notification settings
        // also turns that setting on.
        public static void Result(int requestCode, bool ok, Intent data = null) => Do(() =>
        {
            var result = ok ? Android.App.Result.Ok : Android.App.Result.Canceled;
            var other = stack.OfType<Other>().LastOrDefault(x => x.RequestCode == requestCode);
            if (other == null)
            {
                Current?.ActivityResult(requestCode, result, data);
                return;
            }
            var action = other.Intent.Action;
            IgnoringBatteryOptimizations |= ok && action == Settings.ActionRequestIgnoreBatteryOptimizations;
            if (ok && (action == Settings.ActionManageOverlayPermission || action == Settings.ActionAppNotificationSettings))
            {
                Grant(action == Settings.ActionManageOverlayPermission ? Overlay : Android.Manifest.Permission.PostNotifications, true);
            }
            Return(other, result, data);
        });

        // The person answers a permission request ("CAMERA" or "android.permission.CAMERA"), or sets the
        // permission in the settings when none asks (SYSTEM_ALERT_WINDOW: drawing over other apps).
        public static void Permit(string permission, bool yes) => Do(() => Answer(permission.Contains('.') ? permission : "android.permission." + permission, yes));

        // The person answers the biometric prompt: ok, fail (not recognised), cancel, lockout or none.
        public static void Biometric(string answer) => Do(() =>
        {
            var prompt = biometric;
            if (prompt == null)
            {
                return;
            }
            switch (answer)
            {
                case "ok":
                    biometric = null;
                    Os.Show("Biometric prompt closes: recognised");
                    Os.Post(() => prompt.Callback.OnAuthenticationSucceeded(new BiometricPrompt.AuthenticationResult()));
                    break;
                case "fail":
                    Os.Show("Biometric prompt: not recognised");
                    Os.Post(prompt.Callback.OnAuthenticationFailed);
                    break;
                case "lockout":
                    BiometricError(BiometricPrompt.ErrorLockout, "Too many attempts. Try again later.");
                    break;
                case "none":
                    BiometricError(BiometricPrompt.ErrorNoBiometrics, "No biometrics enrolled");
                    break;
                default:
                    BiometricError(BiometricPrompt.ErrorNegativeButton, "Cancel");
                    break;
            }
        });

        // The barcode camera reads this text (null: the person closes the scanner).
        public static void Scan(string text)
        {
            var pending = scanner;
            scanner = null;
            if (pending != null)
            {
                Os.Show(text == null ? "Barcode scanner closed" : "Barcode scanner reads " + text);
                // On a worker that the main queue waits for, like a permission answer.
                Os.Background(() => pending.TrySetResult(text == null ? null : new ZXing.Result(text, null, null, ZXing.BarcodeFormat.QR_CODE)));
            }
        }

        // The camera on top takes this photo (a file) into its EXTRA_OUTPUT and returns; with null
        // the person backs out of it.
        public static void Photo(string file) => Do(() =>
        {
            var camera = stack.OfType<Other>().LastOrDefault(x => x.Intent.RawExtras?.GetParcelable(Android.Provider.MediaStore.ExtraOutput) != null);
            if (camera == null)
            {
                Os.Show("No camera is open");
                return;
            }
            if (file != null)
            {
                System.IO.File.Copy(file, FileOf((Android.Net.Uri)camera.Intent.RawExtras.GetParcelable(Android.Provider.MediaStore.ExtraOutput)), true);
            }
            Return(camera, file != null ? Android.App.Result.Ok : Android.App.Result.Canceled, null);
        });

        // The GPS has a fix: the last known location, which goes to the listeners.
        public static void Location(double latitude, double longitude) => Do(() =>
        {
            LastLocation = new Location(LocationManager.GpsProvider) { Latitude = latitude, Longitude = longitude };
            locationListeners.ToList().ForEach(l => l.OnLocationChanged(LastLocation));
        });

        // The person presses the button with this label on the topmost dialog that has it.
        public static bool PressDialogButton(string label)
        {
            foreach (var dialog in Dialogs.OfType<AlertDialog>().Reverse())
            {
                int index = dialog.Buttons.FindIndex(b => string.Equals(b.Label, label, StringComparison.OrdinalIgnoreCase));
                if (index >= 0)
                {
                    Do(() => dialog.Press(index));
                    return true;
                }
            }
            return false;
        }

        static void Do(Action action) => Os.RunOnMain(() =>
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Os.Crash(ex);
            }
        });

        static T Manifest<T>(Func<T> read)
        {
            try
            {
                return read();
            }
            catch (Exception ex) when (ex is IOException || ex is System.Xml.XmlException || ex is NullReferenceException)
            {
                return default;
            }
        }

        static string Hash(string what) =>
            Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(dataDir + "|" + PackageName + "|" + what))).ToLowerInvariant();

        static string Time(long millis) => DateTimeOffset.FromUnixTimeMilliseconds(millis).LocalDateTime.ToString("yyyy-MM-dd HH:mm");

        internal static Java.IO.File Dir(string name)
        {
            var path = Path.Combine(dataDir, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        internal static string FileOf(Android.Net.Uri uri) =>
            uri.Scheme == "content" && uri.Path.StartsWith("/root/") ? uri.Path.Substring(5) : uri.Path;

        internal static Java.Lang.Object SystemService(Context context, string name)
        {
            if (name == Context.LayoutInflaterService)
            {
                return LayoutInflater.From(context);
            }
            lock (managers)
            {
                if (!managers.TryGetValue(name, out var manager))
                {
                    managers[name] = manager = Screen.GetSystemService(name) ?? name switch
                    {
                        Context.AlarmService => new AlarmManager(),
                        Context.AudioService => new AudioManager(),
                        Context.ConnectivityService => new ConnectivityManager(),
                        "keyguard" => new KeyguardManager(),
                        Context.LocationService => new LocationManager(),
                        Context.NotificationService => new NotificationManager(),
                        Context.PowerService => new PowerManager(),
                        Context.TelephonyService => new Android.Telephony.TelephonyManager(),
                        Context.WifiService => new Android.Net.Wifi.WifiManager(),
                        _ => null
                    };
                }
                return manager;
            }
        }

        static string Attribute(XElement e, string name) => (string)e.Attribute(AppResources.AndroidNs + name);

        // The app's components (activity, receiver) whose manifest intent-filter takes the intent's
        // action, and its data's scheme (and host, where the filter names one) when it has data.
        static List<Type> Handlers(string tag, Intent intent) => Manifest(() => AppResources.Manifest.Descendants(tag)
            .Where(c => c.Elements("intent-filter").Any(f => f.Elements("action").Any(a => Attribute(a, "name") == intent.Action)
                && (intent.Data == null || f.Elements("data").Any(d => Attribute(d, "scheme") == intent.Data.Scheme
                    && (Attribute(d, "host") ?? intent.Data.Host) == intent.Data.Host))))
            .Select(c => Attribute(c, "name"))
            .Select(n => app.GetTypes().FirstOrDefault(t => n == t.GetCustomAttribute<ActivityAttribute>()?.Name || n.EndsWith("." + t.Name)))
            .Where(t => t != null).ToList()) ?? new List<Type>();

        // The launcher's intent, or a tap's new intent to the launcher activity.
        static Intent Launcher(Intent intent)
        {
            var type = app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            intent ??= new Intent(Intent.ActionMain).AddCategory("android.intent.category.LAUNCHER");
            intent.Component = new ComponentName(Application.Instance, type);
            return intent.AddFlags(ActivityFlags.NewTask);
        }

        internal static void StartActivity(Context from, Intent intent, int requestCode)
        {
            // Another app's activity (named, or the store's for a market link) needs that app installed.
            var package = intent.Component?.Type == null ? intent.Component?.Name.Split('/')[0] ?? (intent.Data?.Scheme == "market" ? "com.android.vending" : null) : null;
            if (package != null && package != PackageName && !InstalledPackages.ContainsKey(package))
            {
                throw new ActivityNotFoundException("No Activity found to handle " + Describe(intent));
            }
            var copy = new Intent(intent);
            if (!(from is Activity))
            {
                copy.AddFlags(ActivityFlags.NewTask);
            }
            Os.Show("Activity starts: " + Describe(copy) + (requestCode >= 0 ? " (for result " + requestCode + ")" : ""));
            Os.Post(() => Launch(copy, from as Activity, requestCode));
        }

        // Another app goes on top; an activity of the app is made, or one that runs gets the intent
        // (NEW_TASK or CLEAR_TOP: the one below closes those above; SINGLE_TOP: the one on top).
        static void Launch(Intent intent, Activity caller, int requestCode, Type type = null)
        {
            type ??= intent.Component?.Type;
            while (stack.LastOrDefault() is Other top && (top.Intent.Flags & ActivityFlags.NoHistory) != 0)
            {
                stack.Remove(top);
            }
            var previous = Current;
            if (type == null)
            {
                previous?.StopNow();
                stack.Add(new Other { Intent = intent, Caller = caller, RequestCode = requestCode });
                return;
            }
            var running = stack.OfType<Activity>().LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            bool clear = (intent.Flags & (ActivityFlags.ClearTop | ActivityFlags.NewTask)) != 0;
            if (running != null && (clear || ((intent.Flags & ActivityFlags.SingleTop) != 0 && stack.Last() == running)))
            {
                foreach (var above in stack.Skip(stack.IndexOf(running) + 1).Reverse().ToList())
                {
                    stack.Remove(above);
                    if (above is Activity a)
                    {
                        Close(a);
                    }
                }
                running.PauseNow();
                running.NewIntent(intent);
                running.ResumeNow();
                Screen.Open(running.Window);
                return;
            }
            var activity = (Activity)Activator.CreateInstance(type);
            (activity.Intent, activity.Caller, activity.RequestCode) = (intent, caller, requestCode);
            activity.Attach(Application.Instance);
            previous?.PauseNow();
            stack.Add(activity);
            activity.Create();
            activity.ResumeNow();
            previous?.StopNow();
            var texts = Texts(activity.Window.DecorView);
            if (texts != "")
            {
                Os.Show("Screen: " + texts.Replace("\n", " / "));
            }
        }

        static void Close(Activity activity)
        {
            activity.DestroyNow();
            Screen.Close(activity.Window);
        }

        internal static void Finish(Activity activity)
        {
            if (stack.Contains(activity))
            {
                bool wasTop = stack.Last() == activity;
                activity.PauseNow();
                stack.Remove(activity);
                if (wasTop && Current != null)
                {
                    Current.ResumeNow();
                    Screen.Open(Current.Window);
                }
                Close(activity);
                if (!stack.OfType<Activity>().Any())
                {
                    Os.Show("Home screen");
                }
            }
        }

        internal static void FinishAll() => stack.OfType<Activity>().ToList().ForEach(a => a.Finish());

        // Back from the other app on top to the activity below, with the result it asked for.
        static void Return(Other other, Android.App.Result result, Intent data)
        {
            stack.Remove(other);
            if (Current != null)
            {
                Current.ResumeNow(() =>
                {
                    if (other.Caller != null && other.RequestCode >= 0)
                    {
                        other.Caller.ActivityResult(other.RequestCode, result, data);
                    }
                });
                Screen.Open(Current.Window);
            }
        }

        internal static ComponentName StartService(Intent intent)
        {
            var type = intent.Component?.Type;
            Os.Post(() =>
            {
                if (!services.TryGetValue(type, out var service))
                {
                    services[type] = service = (Service)Activator.CreateInstance(type);
                    service.Attach(Application.Instance);
                }
                service.OnStartCommand(intent, 0, service.LastStartId = ++startId);
            });
            return intent.Component;
        }

        internal static void StopSelf(Service service, int id)
        {
            if (id == service.LastStartId && services.GetValueOrDefault(service.GetType()) == service)
            {
                services.Remove(service.GetType());
            }
        }

        static void SendBroadcast(Intent intent) => Os.Post(() =>
        {
            if (intent.Component?.Type is Type type)
            {
                ((BroadcastReceiver)Activator.CreateInstance(type)).OnReceive(Application.Instance, intent);
            }
            else
            {
                Receivers.Where(r => r.Filter.Action == intent.Action).ToList().ForEach(r => r.Receiver.OnReceive(r.Context, intent));
            }
        });

        static void Send(PendingIntent pi)
        {
            if (pi?.Kind == "service")
            {
                StartService(new Intent(pi.Intent));
            }
            else if (pi != null)
            {
                StartActivity(Application.Instance, pi.Intent, -1);
            }
        }

        internal static void SetAlarm(long at, long interval, PendingIntent operation)
        {
            var existing = alarms.FirstOrDefault(a => a.Operation == operation);
            if (existing != null && Time(existing.At) == Time(at))
            {
                (existing.At, existing.Interval) = (at, interval);
                return;
            }
            alarms.Remove(existing);
            alarms.Add(new Alarm { At = at, Interval = interval, Operation = operation });
            Os.Show("Alarm set: " + Time(at) + " " + operation + (interval > 0 ? " (repeats every " + TimeSpan.FromMilliseconds(interval) + ")" : ""));
        }

        internal static void CancelAlarm(PendingIntent operation)
        {
            if (alarms.RemoveAll(a => a.Operation == operation) > 0)
            {
                Os.Show("Alarm cancelled: " + operation);
            }
        }

        internal static bool CanDrawOverlays => Granted(Overlay);

        // POST_NOTIFICATIONS is a runtime permission from SDK 33; below, notifications are on unless
        // the person turned them off.
        internal static bool NotificationsEnabled => (int)Build.VERSION.SdkInt >= 33
            ? Granted(Android.Manifest.Permission.PostNotifications) : !granted.Contains("-" + Android.Manifest.Permission.PostNotifications);

        internal static void Notify(int id, Notification notification)
        {
            if (NotificationsEnabled)
            {
                notifications[id] = notification;
            }
            Os.Show("Notification " + id + (NotificationsEnabled ? ": " : " not shown (notifications are off): ") + notification);
        }

        internal static void CancelNotifications()
        {
            if (notifications.Count > 0)
            {
                notifications.Clear();
                Os.Show("Notifications cleared");
            }
        }

        // Permissions the person grants (kept in the data folder); the others are granted at install.
        internal static bool Granted(string permission) =>
            granted.Contains(permission) || !asked.Contains(permission.Substring(permission.LastIndexOf('.') + 1));

        // A refusal is kept too, as "-" and the name.
        static void Grant(string permission, bool yes)
        {
            var (on, off) = yes ? (permission, "-" + permission) : ("-" + permission, permission);
            if (granted.Add(on) | granted.Remove(off))
            {
                System.IO.File.WriteAllLines(Path.Combine(Dir(".").Path, "permissions.txt"), granted);
            }
        }

        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var missing = permissions.Where(p => !Granted(p)).Select(p => p.Substring(p.LastIndexOf('.') + 1)).ToList();
            if (missing.Count == 0)
            {
                Os.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(p => Perm.Granted).ToArray()));
                return;
            }
            permissionRequests.Add(new PermissionRequest { Activity = activity, Permissions = permissions, Code = requestCode });
            Os.Show("Permission request: allow " + string.Join(", ", missing) + "? [Allow] [Don't allow]");
            Os.Post(activity.PauseNow);
        }

        static void Answer(string permission, bool yes)
        {
            Grant(permission, yes);
            var request = permissionRequests.FirstOrDefault(r => r.Permissions.Contains(permission) && !r.Answered.Contains(permission));
            request?.Answered.Add(permission);
            if (request != null && request.Permissions.All(p => request.Answered.Contains(p) || Granted(p)))
            {
                permissionRequests.Remove(request);
                request.Activity.OnRequestPermissionsResult(request.Code, request.Permissions, request.Permissions.Select(p => Granted(p) ? Perm.Granted : Perm.Denied).ToArray());
                if (Current == request.Activity)
                {
                    Current.ResumeNow();
                }
            }
        }

        internal static void ShowBiometricPrompt(BiometricPrompt prompt, BiometricPrompt.PromptInfo info)
        {
            biometric = prompt;
            Os.Show("Biometric prompt: " + info);
        }

        static void BiometricError(int code, string message)
        {
            var prompt = biometric;
            biometric = null;
            Os.Show("Biometric prompt closes: " + message);
            Os.Post(() => prompt.Callback.OnAuthenticationError(code, new Java.Lang.String(message)));
        }

        internal static Task<ZXing.Result> OpenScanner(string text)
        {
            scanner = new TaskCompletionSource<ZXing.Result>();
            Os.Show("Barcode scanner opens: " + text);
            return scanner.Task;
        }

        internal static void ListenLocation(ILocationListener listener)
        {
            if (!locationListeners.Contains(listener))
            {
                locationListeners.Add(listener);
                if (locationListeners.Count == 1)
                {
                    Os.Show("Location in use");
                }
            }
        }

        internal static void StopLocation(ILocationListener listener)
        {
            if (locationListeners.Remove(listener) && locationListeners.Count == 0)
            {
                Os.Show("Location no longer in use");
            }
        }

        // An intent as the person would see it started: the app's class or the other app's action,
        // data, type and extras.
        internal static string Describe(Intent intent)
        {
            var parts = new[] { Describe(intent.Component), intent.Component?.Type != null ? null : intent.Action, intent.Data?.ToString(), intent.Type,
                intent.RawExtras == null ? null : "{" + string.Join(", ", intent.RawExtras.Map.Select(e => e.Key + "=" + Value(e.Value))) + "}" };
            return string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)));
        }

        internal static string Describe(ComponentName component) => component?.Type?.Name ?? component?.ToString();

        static string Value(object value) => value switch
        {
            null => "null",
            Intent i => "{" + Describe(i) + "}",
            Array a => "[" + string.Join(", ", a.Cast<object>().Select(Value)) + "]",
            bool b => b ? "true" : "false",
            _ => value.ToString()
        };

        // The texts of a view and the views in it that are shown; button labels in brackets.
        internal static string Texts(View view)
        {
            var texts = new List<string>();
            void Walk(View v)
            {
                if (v.Visibility != ViewStates.Visible)
                {
                    return;
                }
                if (v is TextView tv && !string.IsNullOrEmpty(tv.Text))
                {
                    texts.Add(v is Button ? "[" + tv.Text + "]" : tv.Text);
                }
                for (int i = 0; i < ((v as ViewGroup)?.ChildCount ?? 0); i++)
                {
                    Walk(((ViewGroup)v).GetChildAt(i));
                }
            }
            Walk(view);
            return string.Join(" | ", texts);
        }

        sealed class MainThreadExecutor : Java.Lang.Object, IExecutor
        {
            public void Execute(Java.Lang.IRunnable command) => Os.Post(command.Run);
        }
    }
}
