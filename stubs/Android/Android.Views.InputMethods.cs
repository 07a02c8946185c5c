// Stand-in for the Android platform: android.view.inputmethod (InputMethodManager, the keyboard).
using Android.Host;
using Android.OS;

namespace Android.Views.InputMethods
{
    public class InputMethodManager : Java.Lang.Object
    {
        internal InputMethodManager()
        {
        }

        /// <summary>
        /// Ignores windowToken and flags, unlike Android, which checks the token against the
        /// focused window.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, int flags)
        {
            bool shown = Screen.KeyboardShown;
            Screen.Keyboard(false);
            return shown;
        }
    }
}
