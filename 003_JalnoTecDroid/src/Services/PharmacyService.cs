// The app's pharmacy logo: the one LoadPharmacyLogoTask saved in the cache.
using Android.Graphics;
using Java.IO;

namespace JalnoTec.Droid.Services
{
    public class PharmacyService
    {
        private readonly MainActivity mainActivity;

        public PharmacyService(MainActivity mainActivity)
        {
            this.mainActivity = mainActivity;
        }

        // Null until a logo has been saved.
        public Bitmap GetPharmacyLogo()
        {
            File imageFile = new File(mainActivity.CacheDir, "pharmacyLogo.PNG");
            return imageFile.Exists() ? BitmapFactory.DecodeFile(imageFile.AbsolutePath) : null;
        }
    }
}
