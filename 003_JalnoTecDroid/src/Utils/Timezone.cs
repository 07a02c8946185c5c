/*
 * Keeps one process-wide instance bound to the Context given on its first GetInstance and drives a
 * time zone check through the shared CustomWebView. PerformTimeZoneCheckAndPotentialUpdate runs a
 * script passing the page's latestUserSpecifiedTimeZoneString to AndroidAppObject.
 * PerformTimeZoneCheckAndPotentialUpdate_continue compares a saved zone with the device's current
 * zone ID and, if they differ, runs a script to update it. ClearInstance drops the instance so the
 * next GetInstance binds a new Context.
 */
using System;
using Android.Content;
using JalnoTec.Droid.Controls;

namespace JalnoTec.Droid.Utils
{
    /**
    * Check if device Timezone has been changed and update adherer time zone if so 
    * */
    public class Timezone
    {
        static Timezone _timezone;
        /// <summary>
        /// The Context is static and set only when a new instance is built, so contexts passed to
        /// later GetInstance calls are ignored until ClearInstance.
        /// </summary>
        static Context _context;
        private Timezone(Context pContext)
        {
            _context = pContext;
        }

        public static Timezone GetInstance(Context pContext)
        {
            if (_timezone == null)
                _timezone = new Timezone(pContext);

            return _timezone;
        }

        public static void ClearInstance()
        {
            _timezone = null;
        }

        public void PerformTimeZoneCheckAndPotentialUpdate()
        {
            // The cast requires the stored Context to be a MainActivity, otherwise it throws
            // InvalidCastException.
            MainActivity mainActivity = (MainActivity)_context;
            CustomWebView customWebView = CustomWebView.GetInstance(_context);
            if (customWebView != null){
                customWebView.EvaluateJavascript("AndroidAppObject.getLatestUserSpecifiedTimeZoneString(latestUserSpecifiedTimeZoneString);");
            }
        }

        public string GetCurrentDeviceTimeZone()
        {
            // Returns a zone ID such as "Europe/London" from the default Java calendar.
            return Java.Util.Calendar.Instance.TimeZone.ID;
        }

        //Comparison
        public void PerformTimeZoneCheckAndPotentialUpdate_continue(string strSavedTimeZone)
        {
            string strCurrentDeviceTimeZone = GetCurrentDeviceTimeZone();
            // The match ignores case, so "europe/london" equals "Europe/London".
            if (strCurrentDeviceTimeZone.Equals(strSavedTimeZone, StringComparison.OrdinalIgnoreCase))
            {
                //same time zone, do nothing, everything OK with preferences
            }
            else
            {
                //Device has been in a new timezone

                //if its empty, then they shouldnt have a timezone anyway, e.g. Pharmacist.
                string timeZoneError = "false";
                // An empty saved zone sends "false" and a non-empty differing one sends "true" as
                // the second script argument.
                if (strSavedTimeZone.Length > 0)
                {
                    timeZoneError = "true";
                }

                // The current zone ID and flag are spliced between single quotes into the
                // UpdateTimeZoneForMember script.
                Android.App.Activity activity = (Android.App.Activity)_context;
                //Update time zone on server for hours
                CustomWebView.GetInstance(_context).EvaluateJavascript("UpdateTimeZoneForMember('" + strCurrentDeviceTimeZone + "','" + timeZoneError + "');");

            }
        }

        public void ShowTimeZoneChangeNotification()
        {
            // Shows a cancelable alert with a fixed title and message on the stored Context.
            var alert = new Android.App.AlertDialog.Builder(_context);
            alert.SetMessage("We noticed that you have traveled into a different Time Zone and have automatically adjusted your reminder times, under preferences, to reflect the new time zone.");
            alert.SetCancelable(true);
            alert.SetTitle("JalnoTec");
            alert.Create().Show();
        }
    }
}
