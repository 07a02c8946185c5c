// Stand-in for the Android platform: Play Core's in-app review and its tasks. No Play Store here:
// the review card is shown as a line and the tasks complete; the review request fails while the
// phone is offline.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Host;
using Android.Runtime;

namespace Xamarin.Google.Android.Play.Core.Tasks
{
    public interface IOnCompleteListener : IJavaObject
    {
        void OnComplete(Task task);
    }

    public class Task : Java.Lang.Object
    {
        readonly Java.Lang.Object result;

        internal Task(Java.Lang.Object result, bool successful = true)
        {
            this.result = result;
            IsSuccessful = successful;
        }

        public bool IsSuccessful { get; }

        public Java.Lang.Object GetResult(Java.Lang.Class exceptionType) => result;

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            Os.Post(() => listener.OnComplete(this));
            return this;
        }
    }
}

namespace Xamarin.Google.Android.Play.Core.Review
{
    using Xamarin.Google.Android.Play.Core.Tasks;

    public class ReviewInfo : Java.Lang.Object
    {
    }

    public interface IReviewManager : IJavaObject
    {
        Task RequestReviewFlow();
        Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo);
    }

    public static class ReviewManagerFactory
    {
        public static IReviewManager Create(Context context) => new ReviewManager();

        sealed class ReviewManager : Java.Lang.Object, IReviewManager
        {
            public Task RequestReviewFlow() => new Task(new ReviewInfo(), Device.Online);

            public Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo)
            {
                Os.Show("In-app review: the Google Play rating card");
                return new Task(null);
            }
        }
    }
}
