/*
 * Exposes three methods to page JavaScript through the object the web view renderers register as
 * AndroidAppObject: passing a custom action string to MainActivity, passing a time zone string on
 * to continue the Timezone check, and reporting whether the device has telephony. The constructor
 * casts the context to MainActivity, so any other context throws.
 */
using System;
using Android.Content;
using Android.Content.PM;
using Android.Net.Wifi;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using JalnoTec.Droid.Settings;
using JalnoTec.Droid.Utils;
using Java.Interop;

namespace JalnoTec.Droid.Integration
{
    public class WebsiteJSIntegration : Java.Lang.Object
    {
        private Context context;
        private MainActivity mainActivity;

        public WebsiteJSIntegration(Context pContext)
        {
            context = pContext;
            mainActivity = (MainActivity)pContext;
        }

        /// <summary>
        /// JavascriptInterface makes the method callable from page script, and Export fixes the
        /// name that script uses.
        /// </summary>
        [JavascriptInterface]
        [Export("pushCustomAction")]
        public void PushCustomAction(string value)
        {
            mainActivity.CustomAction(value);
        }

        [JavascriptInterface]
        [Export("getLatestUserSpecifiedTimeZoneString")]
        public void getLatestUserSpecifiedTimeZoneString(string data)
        {
            Timezone.GetInstance(context).PerformTimeZoneCheckAndPotentialUpdate_continue(data);
        }

        [JavascriptInterface]
        [Export("isPhoneCapableDevice")]
        public bool IsPhoneCapableDevice()
        {
            return context.PackageManager.HasSystemFeature(PackageManager.FeatureTelephony);
        }
    }
}
