// Stand-in for the Android platform: the screen that the host example drives. Its size, the windows
// on it, the keyboard, and the person's part: clicks, touches, links and file choices on the page,
// and the page's script calling the app's JavaScript interface.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Java.Interop;

namespace Android.Host
{
    public static class Screen
    {
        static readonly List<Window> windows = new List<Window>();
        static readonly IWindowManager windowManager = new WindowManager();
        static readonly InputMethodManager inputMethods = new InputMethodManager();

        // A phone of 1080 x 2340 pixels at 420 dpi, unless the host says otherwise.
        public static int Width { get; set; } = 1080;
        public static int Height { get; set; } = 2340;
        public static float Density { get; set; } = 2.625f;

        public static int StatusBarHeight => (int)(24 * Density + 0.5f);
        public static int KeyboardHeight => Height * 2 / 5;
        public static bool KeyboardShown { get; private set; }

        // The URL the current WebView last loaded.
        public static string Url => Current()?.Url;

        public static void Fill(DisplayMetrics metrics)
        {
            metrics.WidthPixels = Width;
            metrics.HeightPixels = Height;
            metrics.Density = Density;
            metrics.Xdpi = metrics.Ydpi = 160 * Density;
        }

        // For Context.GetSystemService: "window" and "input_method"; null for other names.
        public static Java.Lang.Object GetSystemService(string name)
        {
            return name == "window" ? (Java.Lang.Object)windowManager : name == "input_method" ? inputMethods : null;
        }

        // A window comes to the top when its content is set or it is shown; Close takes it away.
        public static void Open(Window window)
        {
            lock (windows)
            {
                windows.Remove(window);
                windows.Add(window);
            }
        }

        // A new phone: no window is shown.
        public static void Clear()
        {
            lock (windows)
            {
                windows.Clear();
            }
        }

        public static void Close(Window window)
        {
            lock (windows)
            {
                windows.Remove(window);
            }
        }

        static Window[] Windows()
        {
            lock (windows)
            {
                return windows.AsEnumerable().Reverse().ToArray();
            }
        }

        // The person taps the view with this id in the topmost window showing it; false when there
        // is none or it does nothing on a click.
        public static bool Click(int id)
        {
            foreach (var window in Windows())
            {
                var view = window.FindViewById(id);
                if (view != null && view.IsShown)
                {
                    return view.PerformClick();
                }
            }
            return false;
        }

        // The person drags a finger from (x1, y1) to (x2, y2) on the top window (same points: a tap).
        public static void Touch(float x1, float y1, float x2, float y2)
        {
            var window = Windows().FirstOrDefault();
            if (window == null)
            {
                return;
            }
            long now = Environment.TickCount64;
            foreach (var e in new[] { MotionEvent.Obtain(now, now, MotionEventActions.Down, x1, y1, 0), MotionEvent.Obtain(now, now + 100, MotionEventActions.Up, x2, y2, 0) })
            {
                if (window.Context is Android.App.Activity activity && activity.Window == window)
                {
                    activity.DispatchTouchEvent(e);
                }
                else
                {
                    window.SuperDispatchTouchEvent(e);
                }
            }
        }

        // The person taps a text field (the keyboard comes up) or the keyboard goes away.
        public static void Keyboard(bool shown)
        {
            if (shown == KeyboardShown)
            {
                return;
            }
            KeyboardShown = shown;
            Os.Show(shown ? "Keyboard shown" : "Keyboard hidden");
            foreach (var window in Windows())
            {
                window.DecorView.RequestLayout();
            }
        }

        static WebView Current()
        {
            lock (WebView.All)
            {
                return WebView.All.LastOrDefault();
            }
        }

        // The person follows a link on the page: the WebViewClient may take it, else the page loads.
        public static void Navigate(string url)
        {
            var web = Current();
            if (web?.Client != null && !web.Client.ShouldOverrideUrlLoading(web, new Request(url)))
            {
                Os.Show("WebView loads " + url);
                web.Load(url);
            }
        }

        // The person taps the page's file input (accept types comma-separated; capture as in HTML).
        public static void ChooseFile(string acceptTypes, bool capture)
        {
            var web = Current();
            var chooser = new ChooserParams { Types = acceptTypes.Split(','), Capture = capture };
            if (web?.Chrome == null || !web.Chrome.OnShowFileChooser(web, new FileCallback(), chooser))
            {
                Os.Show("WebView file chooser: not available");
            }
        }

        // The page's script calls window.<interface>.<exportName>(arg): the app's method marked
        // [JavascriptInterface] [Export(exportName)] runs on a background thread, as on Android's
        // JavaBridge thread, and the script waits for it. Should it wait on the main thread in turn,
        // the main queue runs meanwhile. Returns its result as the script sees it (null: undefined).
        // The page is the current WebView's: it sees only the interfaces that WebView has.
        public static string Js(string exportName, string arg)
        {
            foreach (var web in new[] { Current() }.Where(w => w != null))
            {
                foreach (var target in web.Interfaces.Values)
                {
                    var method = target.GetType().GetMethods().FirstOrDefault(m =>
                        m.GetCustomAttribute<ExportAttribute>()?.Name == exportName && m.GetCustomAttribute<JavascriptInterfaceAttribute>() != null);
                    if (method == null)
                    {
                        continue;
                    }
                    var args = method.GetParameters().Length == 0 ? new object[0] : new object[] { arg };
                    var call = Task.Run(() => method.Invoke(target, args));
                    var done = ((IAsyncResult)call).AsyncWaitHandle;
                    while (!done.WaitOne(2000) && Os.IsMainThread)
                    {
                        while (!call.IsCompleted)
                        {
                            Os.Pump(10);
                        }
                    }
                    if (call.IsFaulted)
                    {
                        Os.Crash(call.Exception.InnerException?.InnerException ?? call.Exception.InnerException);
                        return null;
                    }
                    return call.Result is bool b ? (b ? "true" : "false") : call.Result?.ToString();
                }
            }
            Os.Show("WebView script error: " + exportName + " is not a function");
            return null;
        }

        class WindowManager : Java.Lang.Object, IWindowManager
        {
            public Display DefaultDisplay { get; } = new Display();
        }

        class Request : Java.Lang.Object, IWebResourceRequest
        {
            readonly string url;

            public Request(string url)
            {
                this.url = url;
            }

            public Android.Net.Uri Url => Android.Net.Uri.Parse(url);
        }

        class ChooserParams : WebChromeClient.FileChooserParams
        {
            public string[] Types;
            public bool Capture;

            public override bool IsCaptureEnabled => Capture;

            public override string[] GetAcceptTypes() => Types;
        }

        class FileCallback : Java.Lang.Object, IValueCallback
        {
            public void OnReceiveValue(Java.Lang.Object value)
            {
                var uris = (value as Java.Lang.Boxed<Java.Lang.Object[]>)?.Value;
                Os.Show("WebView file chooser gets " + (uris == null ? value?.ToString() ?? "nothing" : string.Join(", ", uris.Select(u => u.ToString()))));
            }
        }
    }
}
