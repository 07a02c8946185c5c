// Stand-in for the Android platform: android.preference (imported by the app).
namespace Android.Preferences
{
    public class PreferenceActivity : Android.App.Activity
    {
    }
}
