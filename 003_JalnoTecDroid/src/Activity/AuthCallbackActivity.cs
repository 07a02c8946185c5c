// The app's activity that the sign-in redirect opens: hands the redirect to the waiting sign-in (ChromeCustomTabsBrowser).
using System;
using Android.App;
using Android.OS;

namespace JalnoTec.Droid.Activity
{
    [Activity(Name = "jalnotec.main.AuthCallbackActivity")]
    public class AuthCallbackActivity : Android.App.Activity
    {
        public static event Action<string> Callbacks;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Callbacks?.Invoke(Intent.DataString);
            Finish();
        }

        // The app is back on top without a redirect (the tab was closed): a waiting sign-in was given up.
        public static void Cancel() => Callbacks?.Invoke("UserCancel");
    }
}
