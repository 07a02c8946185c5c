// Stand-in for the Android platform: ZXing.Net.Mobile's scanner and its permission helper. The
// camera view is a line on the screen; the host's scan (Device.Scan) answers it.
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Host;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public static void Initialize(Application app)
        {
        }

        public string TopText { get; set; }
        public string BottomText { get; set; }

        public Task<ZXing.Result> Scan() => Device.OpenScanner(string.Join(" | ", new[] { TopText, BottomText }.Where(t => !string.IsNullOrEmpty(t))));

        public void Cancel() => Device.Scan(null);
    }
}

namespace ZXing.Net.Mobile.Android
{
    public static class PermissionsHandler
    {
        const int RequestCode = 7741;
        static TaskCompletionSource<bool> pending;

        public static bool NeedsPermissionRequest(Context context) =>
            context.CheckSelfPermission(global::Android.Manifest.Permission.Camera) != Permission.Granted;

        public static Task<bool> RequestPermissionsAsync(Activity activity)
        {
            pending = new TaskCompletionSource<bool>();
            AndroidX.Core.App.ActivityCompat.RequestPermissions(activity, new[] { global::Android.Manifest.Permission.Camera }, RequestCode);
            return pending.Task;
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode == RequestCode)
            {
                // Answered on a worker that the main queue waits for, so what the awaiting code
                // posts is pumped with this answer.
                var request = pending;
                var granted = grantResults.All(g => g == Permission.Granted);
                Os.Background(() => request?.TrySetResult(granted));
            }
        }
    }
}
