// The app's service that a sleep-diary alarm starts: shows the diary's notification, then sets the next alarm.
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using AndroidX.Core.App;
using JalnoTec.Droid.Controls;
using JalnoTec.Droid.Utils;

namespace JalnoTec.Droid.Services
{
    // Alarm pending intents point to this class (SleepDiaryAlarm.CreatePendingIntent gives the extras).
    [Service(Name = "jalnotec.main.SleepDiaryAlarmService")]
    public class SleepDiaryAlarmService : Service
    {
        /// <summary>
        /// The service is started only, never bound, so returning null refuses any binding.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        /// <summary>
        /// A null intent or one without extras, as on a sticky restart, shows nothing and sets no
        /// next alarm.
        /// </summary>
        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Log.Info("SleepDiaryAlarm", "Sleep diary service started...");

            if (intent?.Extras != null)
            {
                // A missing response id gives null, which still goes into the tap intent and to
                // SetNextSleepDiaryNotification.
                string responseId = intent.Extras.GetString(SleepDiaryAlarm.RESPONSEID);

                // The tap opens the diary on this response; the alarm goes along in case it is deleted by then.
                var tapIntent = new Intent(ApplicationContext, typeof(MainActivity));
                tapIntent.PutExtra("set_tab", "SLEEPDIARY");
                tapIntent.PutExtra("response_id", responseId);
                tapIntent.PutExtra(SleepDiaryAlarm.SLEEPDIARYALARM, intent.Extras.GetString(SleepDiaryAlarm.SLEEPDIARYALARM));
                // The current time in milliseconds, cut to int, is the request code, so each tap
                // intent gets its own PendingIntent instead of an earlier one carrying old extras.
                var contentIntent = PendingIntent.GetActivity(ApplicationContext, (int)Java.Lang.JavaSystem.CurrentTimeMillis(), tapIntent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);

                // The reminders' channel (TakeMyMedsService); creating it again has no effect.
                var channelId = $"{GetString(Resource.String.appName)}_Alarm_ID";
                var notificationManager = (NotificationManager)GetSystemService(NotificationService);
                // Channels exist only from Android 8 (API 26); before that NotificationCompat
                // ignores the channel id.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                {
                    notificationManager.CreateNotificationChannel(new NotificationChannel(channelId, $"{GetString(Resource.String.appName)} Alarm Channel", NotificationImportance.Default));
                }

                // The small icon is the drawable named by the media_icon_angular string, and the
                // title and text are the question set and diary names, unescaped.
                var builder = new NotificationCompat.Builder(this, channelId)
                    .SetContentIntent(contentIntent)
                    .SetSmallIcon(Resources.GetIdentifier(GetString(Resource.String.media_icon_angular), "drawable", PackageName))
                    .SetContentTitle(Utilities.UnescapeXML(intent.Extras.GetString(SleepDiaryAlarm.QUESTIONSETNAME)))
                    .SetContentText(Utilities.UnescapeXML(intent.Extras.GetString(SleepDiaryAlarm.DIARYNAME)))
                    .SetAutoCancel(true);
                if (intent.Extras.GetInt(SleepDiaryAlarm.SOUND) == 1)
                {
                    builder.SetSound(Android.Net.Uri.Parse("android.resource://" + PackageName + "/" + Resource.Raw.drop));
                }
                // The id is also the current time, so a new diary notification sits beside earlier
                // ones rather than replacing them.
                notificationManager.Notify((int)Java.Lang.JavaSystem.CurrentTimeMillis(), builder.Build());

                // Each firing schedules the next, so the chain goes on only while this service
                // runs with extras.
                SleepDiaryAlarm.SetNextSleepDiaryNotification(ApplicationContext, responseId);
            }

            // On Android the base result is START_STICKY.
            return base.OnStartCommand(intent, flags, startId);
        }
    }
}
