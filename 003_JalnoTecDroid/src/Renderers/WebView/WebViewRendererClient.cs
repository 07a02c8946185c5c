/*
 * Controls navigation in the app's web view and shows a close banner while an outside site is
 * displayed. ShouldOverrideUrlLoading sends tel: links to the dialer, lets http and https load
 * with the JavaScript bridge added only for the release host, and blocks every other scheme.
 * OnPageFinished takes the first loaded host as AppHost, keeps the last URL on that host as
 * OriginUrl, and toggles IsExternal to add or hide the banner. The banner's Close button restores
 * the bridge and reloads OriginUrl.
 */
using Android.App;using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using JalnoTec.Core.Settings;
using JalnoTec.Droid.Controls;
using JalnoTec.Droid.Integration;
using System;
using Android.Graphics.Drawables;
using Java.Util.Concurrent;

namespace JalnoTec.Droid.Renderers.WebView
{
    public class WebViewRendererClient : WebViewClient
    {
        /// <summary>
        /// Taken from the first page that finishes while online and not changed afterwards.
        /// </summary>
        private string AppHost;
        private bool IsExternal;
        public MainActivity mActivity;

        FrameLayout closeBanner;
        string OriginUrl;

        public WebViewRendererClient(MainActivity mActivity)
        {
            this.mActivity = mActivity;
        }

        public override bool ShouldOverrideUrlLoading(Android.Webkit.WebView view, IWebResourceRequest request)
        {
            // Lower-cased only for the scheme checks; the dialer receives the original URL.
            string url = Convert.ToString(request.Url).ToLower();            
            if (url.StartsWith("tel:"))
            {
                //tell Android to open a phone dialer app when a phone number link is tapped in the WebView
                Intent intent = new Intent(Intent.ActionDial, Android.Net.Uri.Parse(Convert.ToString(request.Url)));
                mActivity.StartActivity(intent);
            }
            else if (url.StartsWith("http://") || url.StartsWith("https://"))
            {
                // Only the app's own pages get the native bridge; an outside page loads without it.
                if (Android.Net.Uri.Parse(AppConfiguration.RELEASE_HOST_ADDRESS).Host.Equals(request.Url.Host, StringComparison.OrdinalIgnoreCase))
                    view.AddJavascriptInterface(new WebsiteJSIntegration(mActivity), "AndroidAppObject");
                else
                    view.RemoveJavascriptInterface("AndroidAppObject");
                return false;   //allow the webview to load the url
            }

            return true;    //do not allow the webview to load the url
        }

        public override void OnPageFinished(Android.Webkit.WebView view, string url)
        {
            // Set on every page finish, before the null and online checks.
            Core.Constants.Global.AppStateSettings.KEEP_TIMER_RUNNING = true;

            // Null URLs and pages that finish while offline leave all navigation state unchanged.
            if (url != null && mActivity.IsOnline())
            {
                Android.Net.Uri uri = Android.Net.Uri.Parse(url);

                if (string.IsNullOrEmpty(AppHost))
                    AppHost = uri.Host;

                // Example: with AppHost "app.example", finishing on "news.example" sets IsExternal
                // and adds the banner; finishing later on "app.example/home" stores OriginUrl and,
                // because IsExternal is set, hides the banner again.
                if (!IsExternal && !AppHost.Equals(uri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    IsExternal = true;
                    AddCloseButton();
                }
                else if (AppHost.Equals(uri.Host, StringComparison.OrdinalIgnoreCase))
                    OriginUrl = url;

                // Checked after the branch above, so a return to the app host stores OriginUrl and
                // hides the banner in the same call.
                if (IsExternal && AppHost.Equals(uri.Host, StringComparison.OrdinalIgnoreCase))
                {
                    IsExternal = false;
                    HideCloseButton();
                }
            }
        }

        private void AddCloseButton()
        {
            // The banner and its button are built once and reused; later calls only add the
            // existing banner again.
            if (closeBanner == null)
            {
                closeBanner = new FrameLayout(mActivity);

                FrameLayout.LayoutParams lp = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                lp.TopMargin = 0;
                lp.LeftMargin = 0;
                // 120 is raw pixels, not dips, and matches the 120-pixel top margin given to the
                // web view below, so the banner does not cover the page.
                lp.Height = 120;
                lp.Gravity = GravityFlags.Left;

                closeBanner.SetBackgroundColor(Color.White);
                closeBanner.LayoutParameters = lp;

                Button button = new Button(mActivity);
                ViewGroup.LayoutParams blp = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent) { Height = 120 };

                button.Text = "Close";
                button.TextSize = 12;
                button.SetBackgroundColor(Color.White);
                button.SetTextColor(Color.Blue);
                button.LayoutParameters = blp;

                closeBanner.AddView(button);

                button.Click += (sender,e) =>
                {
                    // The bridge is added again because an outside page removed it in
                    // ShouldOverrideUrlLoading.
                    mActivity.WrapperWebView.AddJavascriptInterface(new WebsiteJSIntegration(mActivity), "AndroidAppObject");
                    mActivity.WrapperWebView.LoadUrl(OriginUrl);
                };
                
            }

            mActivity.flMain.AddView(closeBanner);
            // The as-cast expects RelativeLayout parameters; any other type leaves wvp null and
            // the next line throws.
            Android.Widget.RelativeLayout.LayoutParams wvp = mActivity.WrapperWebView.LayoutParameters as Android.Widget.RelativeLayout.LayoutParams;
            wvp.TopMargin = 120;
            closeBanner.BringToFront();

        }


        private void HideCloseButton()
        {
            Android.Widget.RelativeLayout.LayoutParams wvp = mActivity.WrapperWebView.LayoutParameters as Android.Widget.RelativeLayout.LayoutParams;
            wvp.TopMargin = 0;
            mActivity.WrapperWebView.BringToFront();

            // Only removed from the layout; the instance is kept for the next AddCloseButton.
            mActivity.flMain.RemoveView(closeBanner);
        }
    }
}
