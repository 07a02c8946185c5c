// The app's prompts for its alarms: the battery-optimisation exemption and the full-screen alarm's permission.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using JalnoTec.Core.Constants;
using JalnoTec.Core.Models;
using JalnoTec.Droid.Controls;
using Newtonsoft.Json;

namespace JalnoTec.Droid.Services
{
    /// <summary>
    /// Works through the MainActivity it is given, using its dialogs, system services and web view;
    /// RequestExemption leaves the pending action in Global.AppStateSettings for the activity's
    /// result handler.
    /// </summary>
    public class BatteryOptimizationService
    {
        private readonly MainActivity mainActivity;

        public BatteryOptimizationService(MainActivity mainActivity)
        {
            this.mainActivity = mainActivity;
        }

        // With alarms on and the app not exempt: the system prompt; refused, all alarms are disabled.
        public void CheckBatteryOptimizationAlertPopup()
        {
            // An enabled alarm of either kind is enough to prompt, and the pending action is
            // disableAllTypeAlarms with empty settings.
            if ((TakeMyMeds.HasAlarmEnabled(mainActivity) || SleepDiaryAlarm.HasAlarmEnabled(mainActivity)) && !IsIgnoringBatteryOptimizations())
            {
                RequestExemption("disableAllTypeAlarms", "");
            }
        }

        // Exempt: the alarm is saved at once. Otherwise MainActivity.OnActivityResult saves it once the
        // prompt is accepted, or disables the alarms when refused.
        public void RequestIgnoreBatteryOptimization(string action, string json)
        {
            // When not exempt, the action and its JSON wait in the app state while the prompt
            // shows. When exempt, action names are matched ignoring case, and any other action has
            // no effect.
            if (!IsIgnoringBatteryOptimizations())
            {
                RequestExemption(action, json);
            }
            else if (action.Equals("TakeMyMeds_SaveNotification", StringComparison.OrdinalIgnoreCase))
            {
                // Medication settings are parsed into a TakeMyMedItem first, while sleep-diary
                // settings go on as the raw JSON string.
                TakeMyMeds.TakeMyMeds_SaveNotification(mainActivity, JsonConvert.DeserializeObject<TakeMyMedItem>(json));
            }
            else if (action.Equals("saveSleepDiaryNotification", StringComparison.OrdinalIgnoreCase))
            {
                SleepDiaryAlarm.SaveSleepDiaryNotification(mainActivity, json);
            }
        }

        // A full-screen alarm opens its screen from the background, which needs "display over other apps".
        // Declined, full-screen reminders become notifications.
        public void CheckFullScreenAlarmPermission(TakeMyMedItem item)
        {
            // Below API 23 (Android 6) there is no overlay permission to ask for, so the check
            // passes, and passing is recorded in the app state before the save is posted.
            if ((int)Build.VERSION.SdkInt < 23 || Android.Provider.Settings.CanDrawOverlays(mainActivity))
            {
                Global.AppStateSettings.CheckFullScreenAlarmPermission = true;
                mainActivity.PostActionToWebView("TakeMyMeds_SaveNotification", item);
                return;
            }

            // The dialog is not cancelable, so one of the two buttons must be chosen; both post
            // the save to the web view.
            new AlertDialog.Builder(mainActivity)
                .SetTitle("Full-screen alarm")
                .SetMessage("To show reminders as full-screen alarms, allow " + mainActivity.Resources.GetString(Resource.String.alertstrAppName) + " to display over other apps.")
                .SetPositiveButton("Settings", delegate (object o, DialogClickEventArgs e)
                {
                    // The item is posted unchanged, still as a full-screen alarm, before this
                    // package's overlay settings open.
                    mainActivity.PostActionToWebView("TakeMyMeds_SaveNotification", item);
                    mainActivity.StartActivity(new Intent(Android.Provider.Settings.ActionManageOverlayPermission, Android.Net.Uri.Parse("package:" + mainActivity.PackageName)));
                })
                .SetNegativeButton("Use notification", delegate (object o, DialogClickEventArgs e)
                {
                    // Changing alertType before posting makes the saved reminder a notification.
                    item.alertType = TakeMyMeds.ALERT_TYPE_NOTIFICATION;
                    mainActivity.PostActionToWebView("TakeMyMeds_SaveNotification", item);
                    TakeMyMeds.TakeMyMeds_ChangeFullScreenAlarmToNotification(mainActivity);
                })
                .SetCancelable(false)
                .Show();
        }

        private bool IsIgnoringBatteryOptimizations()
        {
            PowerManager powerManager = (PowerManager)mainActivity.GetSystemService(Context.PowerService);
            // Below API 23 there is nothing to be exempt from, so this returns true; the
            // short-circuit keeps the API-23 call off older devices.
            return (int)Build.VERSION.SdkInt < 23 || powerManager.IsIgnoringBatteryOptimizations(mainActivity.PackageName);
        }

        private void RequestExemption(string alarmType, string alarmSettings)
        {
            // These two fields are the only record of the pending action, so a second request
            // before the result overwrites the first.
            Global.AppStateSettings.alarmType = alarmType;
            Global.AppStateSettings.alarmSettings = alarmSettings;
            Intent intent = new Intent(Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations, Android.Net.Uri.Parse("package:" + mainActivity.PackageName));
            // The answer comes back through the activity's OnActivityResult under
            // IGNORE_BATTERY_OPTIMIZATION_CODE (2005).
            mainActivity.StartActivityForResult(intent, Global.IGNORE_BATTERY_OPTIMIZATION_CODE);
        }
    }
}
