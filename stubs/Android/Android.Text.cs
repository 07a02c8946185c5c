// Stand-in for the Android platform: android.text (the app imports it; TextUtils only).
namespace Android.Text
{
    public static class TextUtils
    {
        public static bool IsEmpty(string text) => string.IsNullOrEmpty(text);
    }
}
