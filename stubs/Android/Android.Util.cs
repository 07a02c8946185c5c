// Stand-in for the Android platform: android.util (Log, DisplayMetrics, AndroidException,
// IAttributeSet). Log lines are logcat, not the screen: they go to standard error when
// Android.Host.Device.Logcat is on.
using System;
using Android.Runtime;

namespace Android.Util
{
    public static class Log
    {
        static int Write(string level, string tag, string msg)
        {
            if (Host.Device.Logcat)
            {
                Console.Error.WriteLine(level + "/" + tag + ": " + msg);
            }
            // This always returns 0 here; Android returns the number of bytes written.
            return 0;
        }

        /// <summary>
        /// Placeholders are not filled here, because the arguments follow the format after spaces:
        /// "x={0}" with 5 gives "x={0} 5". Xamarin's overloads use string.Format instead.
        /// </summary>
        static string Format(string format, object[] args) => args == null || args.Length == 0 ? format : format + " " + string.Join(" ", args);

        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Debug(string tag, string format, params object[] args) => Write("D", tag, Format(format, args));
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Info(string tag, string format, params object[] args) => Write("I", tag, Format(format, args));
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Error(string tag, string format, params object[] args) => Write("E", tag, Format(format, args));
        public static int Error(string tag, Java.Lang.Throwable tr, string msg) => Write("E", tag, msg + " " + tr);
    }

    public class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; }
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Xdpi { get; set; }
        public float Ydpi { get; set; }
    }

    public class AndroidException : Java.Lang.Exception
    {
        public AndroidException(string message) : base(message)
        {
        }
    }

    public interface IAttributeSet : IJavaObject
    {
    }
}
