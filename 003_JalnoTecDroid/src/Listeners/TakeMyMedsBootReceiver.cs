/*
 * Calls TakeMyMeds_UpdateAllNotifications on every broadcast it receives, so all reminders are
 * rebuilt, for example after a device restart.
 */
using Android.App;
using Android.Content;
using JalnoTec.Droid.Services;

namespace JalnoTec.Droid.Listeners
{
    public class TakeMyMedsBootReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            //Reload the reminders after a reboot
            TakeMyMeds.TakeMyMeds_UpdateAllNotifications(context);
        }
    }
}
