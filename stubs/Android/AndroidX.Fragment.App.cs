// Stand-in for the Android platform: androidx.fragment.app (FragmentActivity, FragmentManager,
// Fragment, DialogFragment).
using Android.App;
using Android.Content;
using Android.OS;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity
    {
        public FragmentManager SupportFragmentManager => new FragmentManager(this);
    }

    public class FragmentManager : Java.Lang.Object
    {
        internal FragmentManager(FragmentActivity activity)
        {
            Activity = activity;
        }

        internal FragmentActivity Activity { get; }
    }

    public class Fragment : Java.Lang.Object
    {
        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;

        public void StartActivity(Intent intent) => Activity.StartActivity(intent);
    }

    public class DialogFragment : Fragment
    {
        public bool Cancelable { get; set; } = true;
        public Dialog Dialog { get; private set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(Activity);

        /// <summary>
        /// The dialog is shown at once here, whereas Android adds the fragment through a
        /// transaction and shows the dialog when that runs.
        /// </summary>
        public void Show(FragmentManager manager, string tag)
        {
            Activity = manager.Activity;
            Dialog = OnCreateDialog(null);
            Dialog.SetCancelable(Cancelable);
            Dialog.Show();
        }

        public void Dismiss() => Dialog?.Dismiss();
    }
}
