// Stand-in for the Android platform: android.app (Activity and its lifecycle, Application, Service,
// Dialog, AlertDialog, notifications, PendingIntent, AlarmManager, manifest attributes).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Host;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        Ok = -1
    }

    // Device runs the lifecycle: Create, ResumeNow, PauseNow, StopNow, DestroyNow.
    public class Activity : ContextWrapper
    {
        internal enum Stage { New, Started, Resumed, Paused, Stopped, Destroyed }

        Window window;
        internal Stage State;
        internal bool BackTracking;
        internal Activity Caller;
        internal int RequestCode = -1;

        public Activity() : base(null)
        {
        }

        public Intent Intent { get; set; }
        public Application Application => Application.Instance;
        public Window Window => window ??= new Window(this);
        public IWindowManager WindowManager => (IWindowManager)Screen.GetSystemService(WindowService);
        public bool IsFinishing { get; private set; }
        public ScreenOrientation RequestedOrientation { get; set; }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnPostCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        // Tracks the back key; its release then goes to OnBackPressed (Device.Back).
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            BackTracking = keyCode == Keycode.Back;
            return BackTracking;
        }

        public virtual void OnBackPressed() => Finish();

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;

        public virtual void OnConfigurationChanged(Configuration newConfig)
        {
        }

        public virtual bool DispatchTouchEvent(MotionEvent ev) => Window.SuperDispatchTouchEvent(ev);

        /// <summary>
        /// This does nothing in this stub, whereas Android's InvalidateOptionsMenu has the options
        /// menu rebuilt, calling OnCreateOptionsMenu and OnPrepareOptionsMenu again.
        /// </summary>
        public void InvalidateOptionsMenu()
        {
        }

        public void SetContentView(int layoutResID) => Window.SetContentView(LayoutInflater.From(this).Inflate(layoutResID, null));

        public View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);

        public void RunOnUiThread(Action action) => Os.RunOnMain(action);

        public override void StartActivity(Intent intent) => Device.StartActivity(this, intent, -1);

        public void StartActivityForResult(Intent intent, int requestCode) => Device.StartActivity(this, intent, requestCode);

        public virtual void Finish()
        {
            if (!IsFinishing)
            {
                IsFinishing = true;
                Os.Post(() => Device.Finish(this));
            }
        }

        public void FinishAffinity() => Device.FinishAll();

        /// <summary>
        /// OnCreate and OnPostCreate always get a null bundle in this stub, whereas Android passes
        /// the saved state when it recreates an activity, so code reading savedInstanceState never
        /// sees a restore here.
        /// </summary>
        internal void Create()
        {
            State = Stage.Started;
            OnCreate(null);
            OnStart();
            OnPostCreate(null);
        }

        // beforeResume runs just before OnResume (a result is delivered there).
        internal void ResumeNow(Action beforeResume = null)
        {
            if (State == Stage.Stopped)
            {
                State = Stage.Started;
                OnRestart();
                OnStart();
            }
            if (State == Stage.Started || State == Stage.Paused)
            {
                beforeResume?.Invoke();
                State = Stage.Resumed;
                OnResume();
            }
        }

        internal void PauseNow()
        {
            if (State == Stage.Resumed)
            {
                State = Stage.Paused;
                OnPause();
            }
        }

        internal void StopNow()
        {
            PauseNow();
            if (State == Stage.Paused || State == Stage.Started)
            {
                State = Stage.Stopped;
                OnStop();
            }
        }

        internal void DestroyNow()
        {
            StopNow();
            if (State != Stage.Destroyed)
            {
                State = Stage.Destroyed;
                IsFinishing = true;
                OnDestroy();
            }
        }

        internal void NewIntent(Intent intent) => OnNewIntent(intent);

        internal void ActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }

    public class Application : ContextWrapper
    {
        internal static Application Instance;

        public Application() : base(null)
        {
        }

        public static Context Context => Instance;
    }

    public enum StartCommandResult
    {
        Sticky = 1,
        NotSticky = 2
    }

    [Flags]
    public enum StartCommandFlags
    {
        Redelivery = 1,
        Retry = 2
    }

    public abstract class Service : ContextWrapper
    {
        internal int LastStartId;

        protected Service() : base(null)
        {
        }

        public Application Application => Application.Instance;

        public virtual StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId) => StartCommandResult.Sticky;

        // Done with its starts up to startId: unless a later start came in, the OS ends the service.
        public void StopSelf(int startId) => Device.StopSelf(this, startId);

        public abstract IBinder OnBind(Intent intent);
    }

    // Shown as a line: its texts (AlertDialog: title, message, buttons); Device presses its buttons.
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        Window window;
        internal bool Cancelable = true;
        internal IDialogInterfaceOnKeyListener KeyListener;

        public Dialog(Context context)
        {
            Context = context;
        }

        public Context Context { get; }
        public Window Window => window ??= new Window(Context);
        public bool IsShowing { get; private set; }

        public void SetContentView(int layoutResID) => Window.SetContentView(LayoutInflater.From(Context).Inflate(layoutResID, null));

        public View FindViewById(int id) => Window.FindViewById(id);

        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);

        public void SetCancelable(bool flag) => Cancelable = flag;

        public virtual void Show()
        {
            if (!IsShowing)
            {
                IsShowing = true;
                Device.Dialogs.Add(this);
                Screen.Open(Window);
                Os.Show("Dialog: " + Describe());
            }
        }

        internal virtual string Describe() => Device.Texts(Window.DecorView);

        public void Dismiss()
        {
            if (IsShowing)
            {
                IsShowing = false;
                Device.Dialogs.Remove(this);
                Screen.Close(Window);
            }
        }

        /// <summary>
        /// Cancel only dismisses here; Android's Dialog.Cancel also calls the dialog's
        /// OnCancelListener.
        /// </summary>
        public void Cancel() => Dismiss();
    }

    public class AlertDialog : Dialog
    {
        string title, message;
        internal readonly List<(string Label, int Which, Action<IDialogInterface, int> Handler)> Buttons = new List<(string, int, Action<IDialogInterface, int>)>();

        AlertDialog(Context context) : base(context)
        {
        }

        public override void Show()
        {
            if (!IsShowing)
            {
                Window.SetContentView(new TextView(Context) { Id = Android.Resource.Id.Message, Text = message });
            }
            base.Show();
        }

        internal override string Describe() =>
            string.Join(" | ", new[] { title, message, string.Join(" ", Buttons.Select(b => "[" + b.Label + "]")) }.Where(p => !string.IsNullOrEmpty(p)));

        // A button closes the dialog after its handler, as AlertDialog's do.
        internal void Press(int index)
        {
            Buttons[index].Handler?.Invoke(this, Buttons[index].Which);
            Dismiss();
        }

        public class Builder : Java.Lang.Object
        {
            readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            Builder Set(Action change)
            {
                change();
                return this;
            }

            public Builder SetTitle(string title) => Set(() => dialog.title = title);
            public Builder SetMessage(string message) => Set(() => dialog.message = message);
            public Builder SetCancelable(bool cancelable) => Set(() => dialog.Cancelable = cancelable);
            public Builder SetOnKeyListener(IDialogInterfaceOnKeyListener onKeyListener) => Set(() => dialog.KeyListener = onKeyListener);

            Builder Button(string text, int which, Action<IDialogInterface, int> handler) => Set(() => dialog.Buttons.Add((text, which, handler)));

            static Action<IDialogInterface, int> Of(EventHandler<DialogClickEventArgs> handler) =>
                (d, which) => handler?.Invoke(d, new DialogClickEventArgs(which));

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, -1, Of(handler));

            public Builder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => Button(text, -1, listener.OnClick);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, -2, Of(handler));

            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(text, -3, Of(handler));

            /// <summary>
            /// Create and Show hand back the one dialog made with the builder, so calling them
            /// twice gives the same dialog, whereas Android's builder makes a new AlertDialog on
            /// each call.
            /// </summary>
            public AlertDialog Create() => dialog;

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }

    public enum NotificationImportance
    {
        Default = 3
    }

    [Flags]
    public enum NotificationFlags
    {
        AutoCancel = 16
    }

    // Shown as: title | text | its style's lines.
    public class Notification : Java.Lang.Object
    {
        public NotificationFlags Flags { get; set; }
        internal PendingIntent ContentIntent;
        internal string Title, Text;
        internal readonly List<string> Lines = new List<string>();
        internal Android.Net.Uri Sound;
        internal bool Vibrate;

        public override string ToString() =>
            string.Join(" | ", new[] { Title, Text }.Concat(Lines).Where(p => !string.IsNullOrEmpty(p)))
            + (Sound != null ? " (sound " + Sound + ")" : "") + (Vibrate ? " (vibrates)" : "");
    }

    public class NotificationChannel : Java.Lang.Object
    {
        /// <summary>
        /// The id, name and importance are dropped and SetSound keeps nothing, unlike Android,
        /// whose channel holds them and applies its sound and importance to its notifications.
        /// </summary>
        public NotificationChannel(string id, string name, NotificationImportance importance)
        {
        }

        public string Description { get; set; }

        public void SetSound(Android.Net.Uri sound, Android.Media.AudioAttributes audioAttributes)
        {
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// This registers nothing in this stub, and Notify posts regardless of channel, whereas on
        /// Android 8 and later a notification whose channel was never created is not shown.
        /// </summary>
        public void CreateNotificationChannel(NotificationChannel channel)
        {
        }

        public void Notify(int id, Notification notification) => Device.Notify(id, notification);

        public void CancelAll() => Device.CancelNotifications();
    }

    [Flags]
    public enum PendingIntentFlags
    {
        OneShot = 0x40000000,
        UpdateCurrent = 0x08000000,
        Immutable = 0x04000000
    }

    // Equal requests (kind, request code, Intent.FilterEquals) give the same PendingIntent; with
    // UpdateCurrent its extras become the new intent's.
    public sealed class PendingIntent : Java.Lang.Object
    {
        static readonly List<PendingIntent> all = new List<PendingIntent>();
        internal readonly string Kind;
        internal readonly int RequestCode;
        internal Intent Intent;

        PendingIntent(string kind, int requestCode, Intent intent)
        {
            Kind = kind;
            RequestCode = requestCode;
            Intent = new Intent(intent);
        }

        static PendingIntent Get(string kind, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            lock (all)
            {
                var pi = all.FirstOrDefault(p => p.Kind == kind && p.RequestCode == requestCode && p.Intent.FilterEquals(intent));
                if (pi == null)
                {
                    all.Add(pi = new PendingIntent(kind, requestCode, intent));
                }
                else if ((flags & PendingIntentFlags.UpdateCurrent) != 0)
                {
                    pi.Intent = new Intent(intent);
                }
                return pi;
            }
        }

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get("activity", requestCode, intent, flags);

        public static PendingIntent GetService(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => Get("service", requestCode, intent, flags);

        public override string ToString() => Kind + " " + Device.Describe(Intent.Component) + " #" + RequestCode;
    }

    public enum AlarmType
    {
        RtcWakeup = 0
    }

    public class AlarmManager : Java.Lang.Object
    {
        public const long IntervalDay = 86400000L;

        /// <summary>
        /// The alarm type is ignored and all three setters fire at exactly the given time, whereas
        /// Android may defer an alarm from Set, and of the three only SetExactAndAllowWhileIdle
        /// fires while the device dozes.
        /// </summary>
        public void Set(AlarmType type, long triggerAtMillis, PendingIntent operation) => Device.SetAlarm(triggerAtMillis, 0, operation);

        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation) => Device.SetAlarm(triggerAtMillis, 0, operation);

        public void SetExactAndAllowWhileIdle(AlarmType type, long triggerAtMillis, PendingIntent operation) => Device.SetAlarm(triggerAtMillis, 0, operation);

        public void SetInexactRepeating(AlarmType type, long triggerAtMillis, long intervalMillis, PendingIntent operation) =>
            Device.SetAlarm(triggerAtMillis, intervalMillis, operation);

        public void Cancel(PendingIntent operation) => Device.CancelAlarm(operation);
    }

    public class KeyguardManager : Java.Lang.Object
    {
    }

    public class ActivityManager : Java.Lang.Object
    {
        public class TaskDescription : Java.Lang.Object
        {
            public TaskDescription(string label, int iconRes, Color colorPrimary)
            {
            }

            public TaskDescription(string label, Bitmap icon, Color colorPrimary)
            {
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
    }
}
