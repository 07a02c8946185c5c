// Stand-in for the Android platform: Firebase Cloud Messaging. No Firebase here: the token is this
// install's own (Device.PushToken), handed out through the task.
using Android.Host;

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        public Android.Gms.Tasks.Task GetToken() => new Android.Gms.Tasks.Task(new Java.Lang.String(Device.PushToken));
    }
}
