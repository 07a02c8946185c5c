// Stand-in for the Android platform: android.webkit (WebView, its settings and clients, the
// JavaScript interface, cookies). Shows each URL loaded and each script run; calls the clients'
// hooks as a browser does. The page itself is the host's part (Android.Host.Screen).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Host;
using Android.Runtime;
using Android.Views;

namespace Android.Webkit
{
    public enum CacheModes
    {
        Default = -1,
        Normal = 0,
        CacheElseNetwork = 1,
        NoCache = 2,
        CacheOnly = 3
    }

    public enum MixedContentHandling
    {
        AlwaysAllow = 0,
        NeverAllow = 1,
        CompatibilityMode = 2
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class JavascriptInterfaceAttribute : Attribute
    {
    }

    public interface IValueCallback : IJavaObject
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public interface IWebResourceRequest : IJavaObject
    {
        Android.Net.Uri Url { get; }
    }

    public class WebView : View
    {
        internal static readonly List<WebView> All = new List<WebView>();
        internal readonly Dictionary<string, Java.Lang.Object> Interfaces = new Dictionary<string, Java.Lang.Object>();
        internal WebViewClient Client;
        internal WebChromeClient Chrome;
        float downY;

        public WebView(Context context) : base(context)
        {
            lock (All)
            {
                All.Add(this);
            }
        }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }

        /// <summary>
        /// Does nothing in this stub; on Android it lets the app's web contents be debugged from a
        /// desktop browser's developer tools.
        /// </summary>
        public static void SetWebContentsDebuggingEnabled(bool enabled)
        {
        }

        public void SetWebViewClient(WebViewClient client) => Client = client;

        public void SetWebChromeClient(WebChromeClient client) => Chrome = client;

        public void AddJavascriptInterface(Java.Lang.Object obj, string name) => Interfaces[name] = obj;

        public void RemoveJavascriptInterface(string name) => Interfaces.Remove(name);

        public void LoadUrl(string url)
        {
            if (url.StartsWith("javascript:"))
            {
                // A javascript: URL is only shown here and never run, whereas Android runs the
                // script in the current page.
                Os.Show("WebView runs " + url.Substring(11).Trim());
                return;
            }
            Os.Show("WebView loads " + url);
            Load(url);
        }

        /// <summary>
        /// The script is only shown and resultCallback is never called here, whereas Android passes
        /// the script's result to it.
        /// </summary>
        public void EvaluateJavascript(string script, IValueCallback resultCallback) => Os.Show("WebView runs " + script);

        public void Reload()
        {
            if (Url == null)
            {
                return;
            }
            Os.Show("WebView reloads " + Url);
            Load(Url);
        }

        // The page loads on the main thread's next turn: started, progress, finished.
        internal void Load(string url)
        {
            Url = url;
            Os.Post(() =>
            {
                Client?.OnPageStarted(this, url, null);
                Chrome?.OnProgressChanged(this, 10);
                Chrome?.OnProgressChanged(this, 100);
                Client?.OnPageFinished(this, url);
            });
        }

        // A drag scrolls the page vertically by the distance dragged (never above the top).
        public override bool OnTouchEvent(MotionEvent e)
        {
            if (e.Action == MotionEventActions.Down)
            {
                downY = e.GetY();
            }
            else if (e.Action == MotionEventActions.Up && e.GetY() != downY)
            {
                ScrollTo(0, Math.Max(0, ScrollY + (int)(downY - e.GetY())));
                Os.Show("WebView scrolled to " + ScrollY);
            }
            return true;
        }
    }

    public class WebSettings : Java.Lang.Object
    {
        public enum PluginState
        {
            On,
            OnDemand,
            Off
        }

        public bool JavaScriptEnabled { get; set; }
        public CacheModes CacheMode { get; set; } = CacheModes.Default;
        /// <summary>
        /// A fixed string in this stub, whereas Android builds the default from the device and its
        /// installed WebView.
        /// </summary>
        public string UserAgentString { get; set; } = "Mozilla/5.0 (Linux; Android 14; K; wv) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/131.0.0.0 Mobile Safari/537.36";
        public bool MediaPlaybackRequiresUserGesture { get; set; } = true;
        public bool UseWideViewPort { get; set; }
        public bool DomStorageEnabled { get; set; }
        public int TextZoom { get; set; } = 100;
        public MixedContentHandling MixedContentMode { get; set; } = MixedContentHandling.NeverAllow;

        public void SetPluginState(PluginState state)
        {
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
        }

        public virtual void OnPageFinished(WebView view, string url)
        {
        }
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public abstract class FileChooserParams : Java.Lang.Object
        {
            public abstract bool IsCaptureEnabled { get; }
            public abstract string[] GetAcceptTypes();
        }

        public virtual bool OnJsAlert(WebView view, string url, string message, JsResult result) => false;

        public virtual bool OnConsoleMessage(ConsoleMessage consoleMessage) => false;

        public virtual void OnProgressChanged(WebView view, int newProgress)
        {
        }

        public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
        {
        }

        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;
    }

    public class JsResult : Java.Lang.Object
    {
    }

    public class ConsoleMessage : Java.Lang.Object
    {
        readonly string message;

        public ConsoleMessage(string message)
        {
            this.message = message;
        }

        public string Message() => message;
    }

    public class GeolocationPermissions : Java.Lang.Object
    {
        public interface ICallback : IJavaObject
        {
            void Invoke(string origin, bool allow, bool retain);
        }
    }

    public class CookieManager : Java.Lang.Object
    {
        bool accept = true;

        public static CookieManager Instance { get; } = new CookieManager();

        /// <summary>
        /// This stub only stores the flag and keeps no cookies, whereas Android's CookieManager
        /// stores and sends cookies for WebView pages.
        /// </summary>
        public void SetAcceptCookie(bool accept) => this.accept = accept;
    }
}
