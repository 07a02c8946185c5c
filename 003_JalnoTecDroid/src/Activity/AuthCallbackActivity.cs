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
            // Opened without a redirect, the sign-in was given up.
            Callbacks?.Invoke(Intent.Data == null ? "UserCancel" : Intent.DataString);
            Finish();
        }
    }
}
