/*
 * Runs as a java.util timer task that starts MainActivity from the medication alarm screen,
 * optionally with extras naming the TAKEMYMEDS tab and the alarm's notification id.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using JalnoTec.Droid.Services;
using Java.Util;

namespace JalnoTec.Droid.Controls
{
    internal class StartJalnoTecTask : TimerTask
    {
        public bool GotoDetail { get; set; } 

        private Activity.TakeMyMedsAlarmActivity alarmActivity;

        public StartJalnoTecTask(Activity.TakeMyMedsAlarmActivity alarmActivity)
        {
            this.alarmActivity = alarmActivity;
        }

        public override void Run()
        {   
            // switch to main activity
            Intent myIntent = new Intent(alarmActivity, typeof(MainActivity));

            // GotoDetail must be set before the timer fires; the id is read from the alarm
            // activity's launching intent under TakeMyMeds.ID.
            if (GotoDetail)
            {
                myIntent.PutExtra("set_tab", "TAKEMYMEDS");
                myIntent.PutExtra("notification_id", alarmActivity.Intent.Extras.GetInt(TakeMyMeds.ID));
            }

            alarmActivity.StartActivity(myIntent);
        }
    }
}
