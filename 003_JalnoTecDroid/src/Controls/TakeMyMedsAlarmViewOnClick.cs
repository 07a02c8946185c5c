/*
 * Serves both buttons of the medication alarm screen, chosen by ClickType: 0 closes the screen,
 * and 1 stops mPlayer and starts JalnoTec; any other value does nothing.
 */
using System;
using Android.Content;
using Android.Views;
using JalnoTec.Droid.Settings;

namespace JalnoTec.Droid.Controls
{

    public class TakeMyMedsAlarmViewOnClick : Java.Lang.Object, View.IOnClickListener
    {

        private Activity.TakeMyMedsAlarmActivity alarmActivity;
        private int ClickType;

        public TakeMyMedsAlarmViewOnClick(Activity.TakeMyMedsAlarmActivity alarmActivity, int ClickType)
        {
            this.alarmActivity = alarmActivity;
            this.ClickType = ClickType;
        }

        public void OnClick(View v)
        {

            if (ClickType == 0)
            { // event is Cancel
                // When not in the main flow, the isReOpenApp preference is set to true before the
                // screen closes.
                if (!MainActivity.IsMainFlow)
                {
                    Preferences.GetInstance(Android.App.Application.Context).SaveBooleanPreference("isReOpenApp", true);
                }
                alarmActivity.Finish();
            }
            else if (ClickType == 1)
            { // event is Yes
                // The null check covers a player that was never created.
                if (alarmActivity.mPlayer != null && alarmActivity.mPlayer.IsPlaying)
                {
                    alarmActivity.mPlayer.Stop();
                }
                alarmActivity.StartJalnoTec(true);

            }
        }
    }
}
