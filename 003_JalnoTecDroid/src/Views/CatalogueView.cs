/*
 * Deletes old catalogue files from the app cache directory: a file is removed when its name starts
 * with "catalogue_" and it is older than the activity's expiry time. Returns false only when there
 * is no cache directory.
 */
using Android.App;
using Java.IO;
using Java.Lang;

namespace JalnoTec.Droid.Views
{
    public class CatalogueView
    {
        MainActivity mainActivity;

        public CatalogueView(MainActivity mainActivity)
        {
            this.mainActivity = mainActivity;
        }

        public bool DeleteCatalogue()
        {
            File storageDir = MainActivity.context.CacheDir;
            if (storageDir != null)
            {
                foreach (File child in storageDir.ListFiles())
                {
                    // Both times are in milliseconds, so FILE_EXPIRY_TIME is compared as a
                    // millisecond age.
                    if ((child.Name.StartsWith("catalogue_")) && (((JavaSystem.CurrentTimeMillis() - child.LastModified()) > mainActivity.FILE_EXPIRY_TIME)))
                    {
                        child.Delete();
                    }
                }
                return true;
            }
            return false;
        }
    }
}
