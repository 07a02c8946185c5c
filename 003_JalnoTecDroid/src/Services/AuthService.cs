/*
 * Relays web-page requests for external sign-in and sign-out to the shared auth helpers, which run
 * in a Custom Tabs browser, and posts each result back to the web view.
 */
using JalnoTec.Core.Utils;
using JalnoTec.Droid.Views;

namespace JalnoTec.Droid.Services
{
    public class AuthService
    {
        private readonly MainActivity mainActivity;
        private readonly ChromeCustomTabsBrowser browser;

        /// <summary>
        /// Set from a sign-in result that has a "success" key and passed to the logout call; it
        /// stays null until a sign-in succeeds.
        /// </summary>
        private string idToken;

        public AuthService(MainActivity mainActivity)
        {
            this.mainActivity = mainActivity;
            this.browser = new ChromeCustomTabsBrowser(mainActivity);
        }

        public async void HandleExternalAuth(string authConfigString)
        {
            var result = await AuthUtil.ProcessExternalAuth(authConfigString, browser);
            if (result.ContainsKey("success"))
            {
                this.idToken = result["idToken"].ToString();
            }

            mainActivity.PostActionToWebView("ExternalSignInRequest", result);
        }

        public async void HandleExternalLogout(string authConfigString)
        {
            var result = await AuthUtil.ProcessExternalLogout(authConfigString, browser, idToken);

            mainActivity.PostActionToWebView("ExternalLogoutRequest", result);
        }
    }
}
