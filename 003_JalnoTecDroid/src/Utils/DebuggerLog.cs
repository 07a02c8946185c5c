// The app's debug log: tagged lines to the Android log.
using Android.Util;

namespace JalnoTec.Droid.Utils
{
    public class DebuggerLog
    {
        private const string TAG = "JalnoTec";

        /// <summary>
        /// Logs under the fixed tag, at error level when isError and at debug level otherwise.
        /// </summary>
        public void DebugLog(string message, bool isError)
        {
            if (isError)
            {
                Log.Error(TAG, message);
            }
            else
            {
                Log.Debug(TAG, message);
            }
        }

        /// <summary>
        /// Info, Warn and the Error overloads pass the caller's own tag through to Android's Log
        /// unchanged.
        /// </summary>
        public void Info(string tag, string message)
        {
            Log.Info(tag, message);
        }

        public void Warn(string tag, string message)
        {
            Log.Warn(tag, message);
        }

        public void Error(string tag, string message)
        {
            Log.Error(tag, message);
        }

        /// <summary>
        /// The throwable goes in the middle argument of Log.Error's (tag, throwable, message)
        /// overload, so its stack trace is logged after the message.
        /// </summary>
        public void Error(string tag, string message, Java.Lang.Throwable throwable)
        {
            Log.Error(tag, throwable, message);
        }
    }
}
