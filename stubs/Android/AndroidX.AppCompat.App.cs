// Stand-in for the Android platform: androidx.appcompat.app (AppCompatActivity, AppCompatDialogFragment).
using AndroidX.Fragment.App;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : FragmentActivity
    {
    }

    public class AppCompatDialogFragment : DialogFragment
    {
    }
}
