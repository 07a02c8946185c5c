// Stand-in for the Android platform: androidx.browser.customtabs (a browser tab over the app, and
// Xamarin's CustomTabsActivityManager helper).
using Android.App;
using Android.Content;

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsSession : Java.Lang.Object
    {
    }

    public class CustomTabsActivityManager : Java.Lang.Object
    {
        public CustomTabsActivityManager(Activity parentActivity)
        {
        }

        public CustomTabsSession Session { get; } = new CustomTabsSession();
    }

    public class CustomTabsIntent : Java.Lang.Object
    {
        public Intent Intent { get; } = new Intent(Intent.ActionView);

        public void LaunchUrl(Context context, Android.Net.Uri url) => context.StartActivity(Intent.SetData(url));

        public class Builder : Java.Lang.Object
        {
            public Builder(CustomTabsSession session)
            {
            }

            /// <summary>
            /// Ignored here, whereas Android shows the page title in the tab's toolbar.
            /// </summary>
            public Builder SetShowTitle(bool showTitle) => this;

            public CustomTabsIntent Build() => new CustomTabsIntent();
        }
    }
}
