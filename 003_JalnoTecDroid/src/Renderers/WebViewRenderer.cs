/*
 * Builds and configures the app's CustomWebView with 180-pixel side padding, a grey background,
 * JavaScript and DOM storage on, the configured cache mode, the app version added to the user
 * agent, and the AndroidAppObject bridge registered. CachingWebViewRendererClient handles a
 * finished page by recording in preferences that resources were precached and asking
 * MainActivity's webViewScreen to initialise the application web view.
 */
using Android.App;using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;using Android.Widget;
using Java.IO;
using static JalnoTec.Core.Constants.Global;
using JalnoTec.Core.Settings;
using JalnoTec.Droid.Controls;
using JalnoTec.Droid.Integration;
using JalnoTec.Droid.Services;
using JalnoTec.Droid.Utils;
using Java.Util;
using WebView = Android.Webkit.WebView;
using JalnoTec.Droid.Listeners;
using JalnoTec.Droid.Settings;

namespace JalnoTec.Droid.Renderers
{
    class CachingWebViewRendererClient : WebViewClient
    {
        public MainActivity mActivity;

        public CachingWebViewRendererClient(MainActivity mActivity)
        {
            this.mActivity = mActivity;
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            // Written on each page finish, so the first finished load is enough to mark resources
            // as precached.
            Preferences.GetInstance(mActivity).SaveBooleanPreference("HasPrecachedResources", true);
            mActivity.webViewScreen.InitializeApplicationWebView();
        }
    }

    public class WebViewRenderer
    {



        CustomWebView WrapperWebView;
        public CustomWebView InitWebView(Context context)
        {
            WrapperWebView = new CustomWebView(context);

            WrapperWebView.SetPadding(180, 0, 180, 0);
            WrapperWebView.SetBackgroundColor(Color.ParseColor("#E5E5E5"));

            WrapperWebView.FocusableInTouchMode = true;
            WrapperWebView.Id = Resource.Id.webview;
            WrapperWebView.Settings.JavaScriptEnabled = true;
            // The configured integer is cast straight to CacheModes.
            WrapperWebView.Settings.CacheMode = (CacheModes)AppConfiguration.CACHE_MODE;
            // Adds " AppVersion/" and the number from Utilities.GetAppVersionNumber to the default
            // agent string.
            WrapperWebView.Settings.UserAgentString = WrapperWebView.Settings.UserAgentString + " AppVersion/" + Utilities.GetAppVersionNumber();

            WrapperWebView.Settings.SetPluginState(WebSettings.PluginState.On);
            // Lets page media start without a user tap.
            WrapperWebView.Settings.MediaPlaybackRequiresUserGesture = false;
            WrapperWebView.Settings.UseWideViewPort = false;
            WrapperWebView.Settings.DomStorageEnabled = true;
            WrapperWebView.Settings.TextZoom = 105;

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
                WrapperWebView.Settings.MixedContentMode = MixedContentHandling.CompatibilityMode;

            // Tablets switch to the wide viewport; phones keep the false set above.
            if (Utilities.IsTablet(context))
                WrapperWebView.Settings.UseWideViewPort = true;

            // Remote content debugging is turned on only for Debug builds on KitKat or later.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat && Core.Constants.Constants.BUILD_CONFIGURATION == "Debug")
                Android.Webkit.WebView.SetWebContentsDebuggingEnabled(true);


            WrapperWebView.VerticalScrollBarEnabled = true;
            WrapperWebView.HorizontalScrollBarEnabled = false;

            // Registered here for the first page; WebViewRendererClient later adds or removes it
            // depending on each page's host.
            WrapperWebView.AddJavascriptInterface(new WebsiteJSIntegration(context), "AndroidAppObject");

            return WrapperWebView;
        }
    }

}
