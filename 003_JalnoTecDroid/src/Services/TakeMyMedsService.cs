/*
 * Handles the intents fired by the alarms TakeMyMeds schedules. Based on the alertType extra, it
 * opens the full-screen alarm activity or posts a status-bar notification. The id, label and
 * medication-labels extras come from CreatePendingIntent, while the sound and privacy flags are
 * read again from preferences. After handling, it waits one second and asks TakeMyMeds to
 * reschedule every enabled entry, so the just-fired alarm gets its next occurrence. It then stops
 * itself for this start id.
 */
using System;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Util;
using AndroidX.Core.App;

using Android.Widget;
using AndroidX.Core.Content;
using JalnoTec.Droid;
using JalnoTec.Droid.Activity;
using JalnoTec.Droid.Settings;
using JalnoTec.Droid.Utils;
using Application = Android.App.Application;

namespace JalnoTec.Droid.Services
{
    [Service(Name = "jalnotec.main.TakeMyMedsService")]
    public class TakeMyMedsService : Service
    {
        private string TAG = "TakeMyMeds";

        /// <summary>
        /// The service is only started, never bound.
        /// </summary>
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            Log.Info(TAG, "Take My Meds service started...");

            if (intent != null)
            {
                // Bundle.GetInt returns 0 for a missing key, so an intent without alertType takes
                // the notification branch.
                var alertType = intent.Extras.GetInt(TakeMyMeds.ALERT_TYPE);

                // Fullscreen Alarm
                if (alertType == TakeMyMeds.ALERT_TYPE_ALARM)
                {
                    Preferences.GetInstance(Application.Context).DeleteStringPreference("isReOpenApp");

                    // NewTask is needed to start an activity from a service context. All alarm
                    // extras are copied to the activity.
                    var appIntent = new Intent(this.BaseContext, typeof(TakeMyMedsAlarmActivity));
                    appIntent.AddFlags(ActivityFlags.NewTask);
                    appIntent.PutExtras(intent);
                    Application.StartActivity(appIntent);
                }
                // Notification
                else if (alertType == TakeMyMeds.ALERT_TYPE_NOTIFICATION)
                {
                    var resources = Resources;

                    // Tapping the notification opens MainActivity with the take-my-meds tab and
                    // the entry id. ClearTop and SingleTop reuse an existing instance.
                    var tapIntent = new Intent(ApplicationContext, typeof(MainActivity));
                    tapIntent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
                    tapIntent.PutExtra("set_tab", "TAKEMYMEDS");
                    tapIntent.PutExtra("notification_id", intent.Extras.GetInt(TakeMyMeds.ID));

                    // The current time in milliseconds serves as the request code, so each
                    // notification gets its own one-shot pending intent.
                    var contentIntent = PendingIntent.GetActivity(ApplicationContext, (int)Java.Lang.JavaSystem.CurrentTimeMillis(), tapIntent, PendingIntentFlags.OneShot | PendingIntentFlags.Immutable);

                    var currentId = intent.Extras.GetInt(TakeMyMeds.ID);
                    var label = intent.Extras.GetString(TakeMyMeds.LABEL);
                    var time = intent.Extras.GetString(TakeMyMeds.TIME);

                    var medsLabels = intent.Extras.GetString(TakeMyMeds.MEDS_LABELS)?.Replace("null","");
                    // Removes "null" substrings, then splits on "###". An empty or missing value
                    // yields null, which leaves out both the list and the count.
                    string[] medsEntries = medsLabels != null && !medsLabels.Equals("") ? Regex.Split(medsLabels, "###") : null;

                    int alert = TakeMyMeds.TakeMyMeds_LoadAlert(ApplicationContext) ? 1 : 0;
                    int isPrivacy = TakeMyMeds.TakeMyMeds_LoadPrivacyMode(ApplicationContext) ? 1 : 0;

                    var msg = "";

                    // When the app name is "jalnotec" the fixed brand is shown. Otherwise the
                    // resource with the postfix is used.
                    if (resources.GetString(Resource.String.appName).Equals("jalnotec", System.StringComparison.OrdinalIgnoreCase))
                    {
                        msg = "JalnoTec: Medication doses due";
                    }
                    else
                    {
                        msg = resources.GetString(Resource.String.appName_AutoPostfix) + ": Medication doses due";
                    }

                    var logo = Utilities.LoadBitmapSafety(Resources.GetIdentifier(GetString(Resource.String.app_icon),  "drawable", PackageName), Application.Context);

                    NotificationCompat.Builder builder;
                    NotificationManager notificationManager = (NotificationManager)GetSystemService(NotificationService);

                    if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                    {
                        // A channel's sound is fixed when it is first made, and it overrides the
                        // builder's, so with the sound setting off the silent channel is used.
                        var id = $"{GetString(Resource.String.appName)}_Alarm_ID" + (alert == 1 ? "" : "_Silent");
                        var channelName =$"{GetString(Resource.String.appName)} Alarm Channel";
                        // Default importance.
                        var importance = NotificationImportance.Default;
                        var notificationChannel = new NotificationChannel(id, channelName, importance);
                        notificationChannel.Description = $"{GetString(Resource.String.appName)} Alarm Channel";
                        if (alert != 1)
                            notificationChannel.SetSound(null, null);
                        notificationManager.CreateNotificationChannel(notificationChannel);

                        builder = new NotificationCompat.Builder(this, id)
                            .SetContentIntent(contentIntent)
                            .SetLargeIcon(logo)
                            .SetSmallIcon(Resources.GetIdentifier(GetString(Resource.String.media_icon_angular), "drawable", PackageName))
                            .SetContentTitle(Utilities.UnescapeXML(label))
                            .SetContentText(Utilities.UnescapeXML(msg))
                            .SetTicker(Utilities.UnescapeXML(msg));
                    }
                    else
                    {
                        // Below Android O the channel id passed to the builder is not used for
                        // delivery.
                        builder = new NotificationCompat.Builder(this, "Jalnotec")
                            .SetContentIntent(contentIntent)
                            .SetLargeIcon(logo)
                            .SetSmallIcon(Resources.GetIdentifier(GetString(Resource.String.media_icon_angular), "drawable", PackageName))
                            .SetContentTitle(Utilities.UnescapeXML(label))
                            .SetContentText(Utilities.UnescapeXML(msg))
                            .SetTicker(Utilities.UnescapeXML(msg));
                    }



                    // Medicines Summary
                    if (isPrivacy == 0 && medsEntries != null)
                    {
                        // In privacy mode, medication names are kept out of the expanded
                        // notification.
                        var style = new NotificationCompat.InboxStyle();
                        style.SetBigContentTitle("Your medication doses");

                        for (var i = 0; i < medsEntries.Length; i++)
                        {
                           // Each line shows the text after the first colon, e.g. "1:Aspirin"
                           // becomes "Aspirin". An entry without a colon is shown whole, because
                           // IndexOf returns -1.
                           style.AddLine(Utilities.UnescapeXML(medsEntries[i].Substring(medsEntries[i].IndexOf(":")+1)));
                        }

                        builder.SetStyle(style);
                    }

                    if (medsEntries != null)
                    {
                        // The dose count is shown even in privacy mode.
                        builder.SetContentInfo(Convert.ToString(medsEntries.Length));
                    }

                    var audio = (AudioManager)GetSystemService(AudioService);

                    // In vibrate mode the notification gets a fixed vibration pattern. In normal
                    // mode the bundled "drop" sound is added only when the sound flag is on. In
                    // silent mode nothing is added.
                    switch (audio.RingerMode)
                    {
                        case RingerMode.Vibrate:
                            builder.SetVibrate(new[] { 1000L, 500L, 1000L, 500L, 1000L, 500L });
                            break;
                        case RingerMode.Normal:
                            if (alert == 1)
                            {
                                // Builds an android.resource URI from the package, type and entry
                                // name of the raw "drop" resource.
                                builder.SetSound(Android.Net.Uri.Parse("android.resource://" + resources.GetResourcePackageName(Resource.Raw.drop) + "/" + resources.GetResourceTypeName(Resource.Raw.drop) + "/" + resources.GetResourceEntryName(Resource.Raw.drop)));
                            }

                            break;
                        case RingerMode.Silent:
                            break;
                    }

                    var notification = builder.Build();
                    // The notification is dismissed when tapped.
                    notification.Flags |= NotificationFlags.AutoCancel;
                    // Using the entry id means a new firing for the same entry replaces its
                    // earlier notification. Only an id of 0 or less falls back to the current
                    // time.
                    notificationManager.Notify(currentId > 0 ? currentId : (int)Java.Lang.JavaSystem.CurrentTimeMillis(), notification);
                }
            }

            Handler handler = new Handler();
            Action myAction = () =>
            {
                TakeMyMeds.TakeMyMeds_UpdateAllNotifications(ApplicationContext);
                StopSelf(startId);
            };
            // Reschedules after one second. StopSelf(startId) stops the service only if no newer
            // start has arrived since.
            handler.PostDelayed(myAction, 1000);

            // Returns the base class's start result.
            return base.OnStartCommand(intent, flags, startId);
        }
    }
}
