/*
 * Sets up the app's main WebView and loads the hosted site with a query string that describes the
 * device and app state. InitializeWebView creates the view, reports swipes to the page, attaches
 * the web and chrome clients and lays the view out below the toolbar. LoadWebsite then builds the
 * URL, registers the JavaScript bridge and loads the page through the activity's timer handler.
 * The other methods prepare the splash-removal poll and send the push token to the page.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using Java.Interop;
using JalnoTec.Core.Constants;
using JalnoTec.Core.Services;
using JalnoTec.Core.Settings;
using JalnoTec.Core.Utils;
using JalnoTec.Droid.Integration;
using JalnoTec.Droid.Renderers;
using JalnoTec.Droid.Renderers.WebView;
using JalnoTec.Droid.Settings;
using JalnoTec.Droid.Utils;
using static Android.Views.View;
using static JalnoTec.Core.Enums;
using Debug = System.Diagnostics.Debug;

namespace JalnoTec.Droid.Views
{
    public class WebViewScreen
    {
        private MainActivity mainActivity;

        public WebViewScreen(MainActivity mainActivity)
        {
            this.mainActivity = mainActivity;
        }

        /// <summary>
        /// Touch-down coordinates, kept between events so the matching touch-up can tell whether
        /// the finger moved.
        /// </summary>
        private float startX;
        private float startY;

        public void LoadWebsite()
        {
            MedLogger.I("MainScreen", "loading website");

            // "time" is local time as a 14-digit yyyyMMddHHmmss string, and "deviceType" is the
            // Mobile enum value sent as its integer.
            Dictionary<string, string> dic = new Dictionary<string, string>()
            {
                { "mode", StateSettings.IsConnectedInternet ? "online" : "offline" },
                { "brand", Utilities.GetBrand().ToLower() },
                { "deviceName", Build.Model },
                { "timeZone", TimeZoneInfo.Local.DisplayName },
                { "buildConfiguration", Core.Constants.Constants.BUILD_CONFIGURATION },
                { "deviceType", $"{(int)DeviceType.Mobile}" },
                { "time", DateTime.Now.ToString("yyyyMMddHHmmss") },
                { "appLaunchLabel", Preferences.GetInstance(mainActivity.ApplicationContext).LoadStringPreference("whiteLabelName").ToLower() },
                { "appPlatform", "Android" },
                { "framework", "Xamarin" },
                { "oSVersion", Build.VERSION.Sdk },
                { "deviceModel", Build.Model },
                { "uniqueDeviceIdentifier", $"{new DeviceUuidFactory(mainActivity).GetDeviceUuid()}" }
            };

            // A failed version lookup is only printed, and the URL is then built without
            // appVersion.
            try
            {
                dic.Add("appVersion", Utilities.GetAppVersionNumber());
            }
            catch (MedException ex)
            {
                ex.PrintStackTrace();
            }

            if (Preferences.GetInstance(mainActivity).LoadBooleanPreference("IsStoringMemberActivationCode"))
            {
                dic.Add("memberActivationCode", Preferences.GetInstance(mainActivity).LoadStringPreference("MemberActivationCode"));
            }

            // The startup flag is cleared as soon as it is read, so "isFirstTime" is sent only on
            // the first call while it is set, and later reloads omit it.
            if (Core.Settings.AppConfiguration.OfflineMode.AppStartup)
            {
                dic.Add("isFirstTime", "true");
                JalnoTec.Core.Settings.AppConfiguration.OfflineMode.AppStartup = false;
            }

            // The stored "isFirstTime" preference is a string; only a value that parses as true
            // adds "acceptedUdp", and a missing or unparsable value adds nothing.
            if (Boolean.TryParse(Preferences.GetInstance(mainActivity).LoadStringPreference("isFirstTime"), out bool result) && result)
            {
                dic.Add("acceptedUdp", "true");
            }

            var location = AppConfiguration.RELEASE_HOST_ADDRESS + "?" + dic.ToParameters();

            Log.Info("url", location);

            // Posted at the current uptime, so it runs on the handler's thread as soon as it can.
            // The bridge is added before LoadUrl so the new page can reach "AndroidAppObject" from
            // its first script.
            mainActivity.handlerTimerChecks.PostAtTime(() =>
            {
                mainActivity.WrapperWebView.AddJavascriptInterface(new WebsiteJSIntegration(mainActivity), "AndroidAppObject");
                mainActivity.WrapperWebView.LoadUrl(location);

            }, SystemClock.UptimeMillis());
        }

        public void InitializeWebView()
        {
            WebViewRenderer webViewRenderer = new WebViewRenderer();
            mainActivity.WrapperWebView = webViewRenderer.InitWebView(mainActivity);

            // On touch-up, any change in position from touch-down is posted as a "SwipeAction".
            // For example, down at (10,200) and up at (300,205) sends start {x:10,y:200} and end
            // {x:300,y:205}. A tap that ends where it began sends nothing.
            mainActivity.WrapperWebView.Touch += (sender, e) =>
            {
                switch (e.Event.Action)
                {
                    case MotionEventActions.Down:
                        {
                            startX = e.Event.GetX();
                            startY = e.Event.GetY();
                            break;
                        }
                    case MotionEventActions.Up:
                        {
                            float endX = e.Event.GetX();
                            float endY = e.Event.GetY();
                            if (endX != startX || endY != startY)
                            {
                                var start = new { x = startX, y = startY };
                                var end = new { x = endX, y = endY };
                                var value = new { start, end };
                                mainActivity.PostActionToWebView("SwipeAction", value);
                            }
                            break;
                        }
                }
                // Leaving the event unhandled lets the WebView still process the touch for its own
                // scrolling and clicks.
                e.Handled = false;
            };

            mainActivity.WrapperWebView.SetWebViewClient(new WebViewRendererClient(mainActivity));
            mainActivity.WrapperWebView.SetWebChromeClient(new WebViewChromeRendererClient(mainActivity, mainActivity.flMain));

            // Fills the parent below the toolbar and stretches to the bottom edge.
            var layoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            layoutParams.AddRule(LayoutRules.Below, Resource.Id.toolbar);
            layoutParams.AddRule(LayoutRules.AlignParentBottom);

            mainActivity.WrapperWebView.LayoutParameters = layoutParams;
        }

        /// <summary>
        /// Only assigns the activity's actionWaitForWebView, and polling begins when something
        /// posts that action. Once WEB_VIEW_READY is true it sleeps 50 ms and posts
        /// actionRemoveSplash; otherwise it reposts itself one second later.
        /// </summary>
        private void WaitForWebView()
        {
            mainActivity.actionWaitForWebView = () =>
            {
                if (Core.Constants.Global.AppStateSettings.WEB_VIEW_READY == true)
                {
                    try
                    {
                        Java.Lang.Thread.Sleep(50);
                    }
                    catch (Java.Lang.InterruptedException e)
                    {
                        e.PrintStackTrace();
                    }

                    mainActivity.handlerWaitForWebView.PostAtTime(mainActivity.actionRemoveSplash, SystemClock.UptimeMillis());
                }
                else
                {
                    //Resample
                    mainActivity.handlerWaitForWebView.PostAtTime(mainActivity.actionWaitForWebView, SystemClock.UptimeMillis() + 1000);
                    return;
                }
            };
        }

        /// <summary>
        /// Loads the Application's webview URL.
        /// </summary>
        public void InitializeApplicationWebView()
        {
            mainActivity.webViewScreen.LoadWebsite();
        }

        /// <summary>
        /// Does nothing until a push token is known; after the token is sent with the device UUID,
        /// the "HasRegistreredForPushNotifications" preference is set to true.
        /// </summary>
        public void PersistPushNotificationTokenToWebView()
        {
            if (!string.IsNullOrEmpty(Global.AppStateSettings.C2DM_DEVICE_TOKEN))
            {
                DeviceUuidFactory uuidFactory = new DeviceUuidFactory(mainActivity);
                Java.Util.UUID deviceUuid = uuidFactory.GetDeviceUuid();

                Dictionary<string, string> deviceTokenDictionary = new Dictionary<string, string>()
                {
                    { "uniqueDeviceIdentifier", $"{deviceUuid}" },
                    { "token", Global.AppStateSettings.C2DM_DEVICE_TOKEN }
                };

                mainActivity.PostNotificationToWebView<Dictionary<string, string>>("UpdatePushServiceToken", deviceTokenDictionary, null);
                Settings.Preferences.GetInstance(mainActivity).SaveBooleanPreference("HasRegistreredForPushNotifications", true);
            }
        }
    }
}
