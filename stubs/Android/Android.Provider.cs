// Stand-in for the Android platform: android.provider (Settings actions and the secure Android id,
// MediaStore's camera actions and bitmaps).
using Android.Content;
using Android.Graphics;
using Android.Host;

namespace Android.Provider
{
    public static class Settings
    {
        public const string ActionSettings = "android.settings.SETTINGS";
        public const string ActionAppNotificationSettings = "android.settings.APP_NOTIFICATION_SETTINGS";
        public const string ActionRequestIgnoreBatteryOptimizations = "android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS";
        public const string ActionManageOverlayPermission = "android.settings.action.MANAGE_OVERLAY_PERMISSION";
        public const string ExtraAppPackage = "android.provider.extra.APP_PACKAGE";

        public static bool CanDrawOverlays(Context context) => Device.CanDrawOverlays;

        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>
            /// Only the Android id is answered here, and any other name gives null; Android returns
            /// that setting's stored value.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name) => name == AndroidId ? Device.AndroidId : null;
        }
    }

    public static class BaseColumns
    {
        public const string Id = "_id";
    }

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ActionVideoCapture = "android.media.action.VIDEO_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class ImageColumns
            {
                public const string Data = "_data";
                public const string Orientation = "orientation";
            }

            public static class Media
            {
                public static Android.Net.Uri ExternalContentUri { get; } = Android.Net.Uri.Parse("content://media/external/images/media");

                /// <summary>
                /// A file that does not decode also throws here; Android returns null for it.
                /// </summary>
                public static Bitmap GetBitmap(ContentResolver cr, Android.Net.Uri url) =>
                    BitmapFactory.DecodeFile(Device.FileOf(url)) ?? throw new Java.IO.FileNotFoundException(url.ToString());
            }
        }
    }
}
