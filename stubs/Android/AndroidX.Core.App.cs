// Stand-in for the Android platform: androidx.core.app (ActivityCompat permission requests,
// NotificationCompat builder and inbox style, NotificationManagerCompat).
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Host;
using Android.Runtime;

namespace AndroidX.Core.App
{
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        public interface IOnRequestPermissionsResultCallback : IJavaObject
        {
            void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults);
        }

        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode) =>
            Device.RequestPermissions(activity, permissions, requestCode);
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public class InboxStyle : Java.Lang.Object
        {
            internal readonly List<string> Lines = new List<string>();

            public InboxStyle SetBigContentTitle(string title) => AddLine(title);

            public InboxStyle AddLine(string cs)
            {
                Lines.Add(cs);
                return this;
            }
        }

        // Icons, ticker and count aren't shown.
        public class Builder : Java.Lang.Object
        {
            readonly Notification n = new Notification();

            public Builder(Context context, string channelId)
            {
            }

            Builder Set(System.Action change)
            {
                change();
                return this;
            }

            public Builder SetContentTitle(string title) => Set(() => n.Title = title);
            public Builder SetContentText(string text) => Set(() => n.Text = text);
            public Builder SetContentIntent(PendingIntent intent) => Set(() => n.ContentIntent = intent);
            public Builder SetStyle(InboxStyle style) => Set(() => n.Lines.AddRange(style.Lines));
            public Builder SetSound(Android.Net.Uri sound) => Set(() => n.Sound = sound);
            /// <summary>
            /// Only whether a pattern was given is kept here, whereas Android vibrates with that
            /// pattern.
            /// </summary>
            public Builder SetVibrate(long[] pattern) => Set(() => n.Vibrate = pattern != null);
            /// <summary>
            /// Passing false leaves an earlier AutoCancel flag set here, whereas Android clears it.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => Set(() => n.Flags |= autoCancel ? NotificationFlags.AutoCancel : 0);
            public Builder SetContentInfo(string info) => this;
            public Builder SetTicker(string tickerText) => this;
            public Builder SetLargeIcon(Bitmap icon) => this;
            public Builder SetSmallIcon(int icon) => this;

            public Notification Build() => n;
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();

        public bool AreNotificationsEnabled() => Device.NotificationsEnabled;
    }
}
