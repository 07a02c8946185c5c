// The app's full-screen reminder: the due reminder over the lock screen with its sound; Yes opens the app on it, Cancel closes it.
using System.Linq;
using System.Text.RegularExpressions;
using Android.App;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using JalnoTec.Droid.Controls;
using JalnoTec.Droid.Services;
using JalnoTec.Droid.Utils;

namespace JalnoTec.Droid.Activity
{
    // Started by TakeMyMedsService with the extras of the reminder's alarm (TakeMyMeds.CreatePendingIntent).
    [Activity(Name = "jalnotec.main.TakeMyMedsAlarmActivity")]
    public class TakeMyMedsAlarmActivity : Android.App.Activity
    {
        public MediaPlayer mPlayer;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Window.AddFlags(WindowManagerFlags.ShowWhenLocked | WindowManagerFlags.TurnScreenOn | WindowManagerFlags.KeepScreenOn);
            SetContentView(Resource.Layout.TakeMyMedsAlarmLayout);

            Bundle extras = Intent.Extras;
            FindViewById<TextView>(Resource.Id.alarm_label).Text = Utilities.UnescapeXML(extras.GetString(TakeMyMeds.LABEL)) + " " + extras.GetString(TakeMyMeds.TIME);

            // As in the notification: one med a line (the text after its first ':'), none in privacy mode.
            string medsLabels = extras.GetString(TakeMyMeds.MEDS_LABELS)?.Replace("null", "");
            if (extras.GetInt(TakeMyMeds.PRIVACY) == 0 && !string.IsNullOrEmpty(medsLabels))
            {
                FindViewById<TextView>(Resource.Id.alarm_meds).Text = string.Join("\n", Regex.Split(medsLabels, "###").Select(m => Utilities.UnescapeXML(m.Substring(m.IndexOf(":") + 1))));
            }

            FindViewById(Resource.Id.btn_alarm_yes).SetOnClickListener(new TakeMyMedsAlarmViewOnClick(this, 1));
            FindViewById(Resource.Id.btn_alarm_cancel).SetOnClickListener(new TakeMyMedsAlarmViewOnClick(this, 0));

            if (extras.GetInt(TakeMyMeds.SOUND) == 1)
            {
                mPlayer = MediaPlayer.Create(this, Resource.Raw.drop);
                mPlayer.Looping = true;
                mPlayer.Start();
            }
        }

        // Leaves the alarm for MainActivity, on the reminder when gotoDetail.
        public void StartJalnoTec(bool gotoDetail)
        {
            new Java.Util.Timer().Schedule(new StartJalnoTecTask(this) { GotoDetail = gotoDetail }, 0);
            Finish();
        }

        protected override void OnDestroy()
        {
            mPlayer?.Release();
            mPlayer = null;
            base.OnDestroy();
        }
    }
}
