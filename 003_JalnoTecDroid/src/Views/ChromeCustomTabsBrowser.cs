/*
 * Implements the OIDC client's browser interface by opening the start URL in a Chrome Custom Tab.
 * The returned task completes when AuthCallbackActivity invokes its static Callbacks delegate with
 * a response string or "UserCancel".
 */
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using AndroidX.Browser.CustomTabs;
using IdentityModel.OidcClient.Browser;
using JalnoTec.Droid.Activity;
using static IdentityModel.OidcClient.Browser.BrowserResultType;

namespace JalnoTec.Droid.Views
{
    public class ChromeCustomTabsBrowser : IBrowser
    {
        private readonly MainActivity mainActivity;
        private readonly CustomTabsActivityManager customTabsManager;

        public ChromeCustomTabsBrowser(MainActivity mainActivity)
        {
            this.mainActivity = mainActivity;
            this.customTabsManager = new CustomTabsActivityManager(mainActivity);
        }

        public Task<BrowserResult> InvokeAsync(BrowserOptions options, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Completed by the callback below rather than by the tab launch, so InvokeAsync
            // returns before the user finishes in the browser.
            var task = new TaskCompletionSource<BrowserResult>();

            var builder = new CustomTabsIntent.Builder(customTabsManager.Session);
            builder.SetShowTitle(true);
            var customTabsIntent = builder.Build();
            // NoHistory keeps the tab out of the back stack once it is left, and NewTask starts it
            // in its own task.
            customTabsIntent.Intent.AddFlags(ActivityFlags.NoHistory);
            customTabsIntent.Intent.AddFlags(ActivityFlags.NewTask);

            // Declared before it is assigned so the lambda can unsubscribe itself on its first
            // call; any response other than "UserCancel" counts as success.
            System.Action<string> callback = null;
            callback = (response) =>
            {
                AuthCallbackActivity.Callbacks -= callback;
                if (response == "UserCancel")
                {
                    task.SetResult(new BrowserResult {ResultType = UserCancel});
                }
                else
                {
                    task.SetResult(new BrowserResult {Response = response, ResultType = Success});
                }
            };
            AuthCallbackActivity.Callbacks += callback;

            customTabsIntent.LaunchUrl(mainActivity, Uri.Parse(options.StartUrl));

            return task.Task;
        }
    }
}
