// Stand-in for the Android platform: java.util.concurrent (IExecutor, TimeUnit).
namespace Java.Util.Concurrent
{
    public interface IExecutor : Android.Runtime.IJavaObject
    {
        void Execute(Java.Lang.IRunnable command);
    }

    public sealed class TimeUnit : Java.Lang.Object
    {
        readonly long nanos;

        TimeUnit(long nanos)
        {
            this.nanos = nanos;
        }

        public static TimeUnit Milliseconds { get; } = new TimeUnit(1000000);
        public static TimeUnit Days { get; } = new TimeUnit(86400000000000);

        // Truncates toward zero, as Java does.
        public long ToDays(long duration) => duration / (Days.nanos / nanos);
    }
}
