// Stand-in for the Android platform: com.google.android.gms.tasks (Task and its completion listeners).
using Android.Host;
using Android.Runtime;

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener : IJavaObject
    {
        void OnComplete(Task task);
    }

    // Done when made; listeners hear of it on the main thread.
    public class Task : Java.Lang.Object
    {
        internal Task(Java.Lang.Object result)
        {
            Result = result;
        }

        public bool IsSuccessful => true;
        public Java.Lang.Object Result { get; }

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            Os.Post(() => listener.OnComplete(this));
            return this;
        }
    }
}
