/*
 * Downloads a logo from the base URL plus the logo name on a background thread, decodes it, and
 * writes it as a PNG named pharmacyLogo.PNG in the app cache directory, replacing any earlier
 * file. saveComplete carries the outcome from the background thread to OnPostExecute. On success
 * that method stores the name in preferences and, on tablets, refreshes the logo view with what
 * the pharmacy service returns. Failures are logged and leave the stored name unchanged.
 */
using Android.Graphics;
using Android.OS;
using Android.Util;
using JalnoTec.Droid.Settings;
using JalnoTec.Droid.Utils;
using Java.IO;
using Java.Net;

namespace JalnoTec.Droid.Controls
{
    class LoadPharmacyLogoTask : AsyncTask<Java.Lang.Void, Java.Lang.Void, Java.Lang.Void>
    {
        MainActivity context;
        string pharmacyLogoURL;
        string pharmacyLogoName;
        /// <summary>
        /// Written in RunInBackground and read in OnPostExecute; AsyncTask runs them one after the
        /// other, so no lock is used.
        /// </summary>
        bool saveComplete = false;

        public LoadPharmacyLogoTask(string baseUrl, string pharmacyLogoName, MainActivity context)
        {
            this.context = context;
            this.pharmacyLogoURL = baseUrl + pharmacyLogoName;
            this.pharmacyLogoName = pharmacyLogoName;
        }

        protected override Java.Lang.Void RunInBackground(params Java.Lang.Void[] @params)
        {
            Java.Lang.Thread.CurrentThread().Name = "LoadPharmacyLogo";
            try
            {
                // Spaces become %20 because the URL string is otherwise used as given.
                URLConnection connection = new URL(pharmacyLogoURL.Replace(" ", "%20")).OpenConnection();
                Bitmap image;
                using (System.IO.Stream input = connection.InputStream)
                {
                    // DecodeStream returns null when the data is not a decodable image, and then
                    // nothing is written.
                    image = BitmapFactory.DecodeStream(input);
                }

                if (image != null)
                {
                    File cacheDir = context.CacheDir;
                    if (cacheDir != null)
                    {
                        try
                        {
                            File imageFile = new File(cacheDir, "pharmacyLogo.PNG");

                            using (System.IO.Stream output = new System.IO.FileStream(imageFile.AbsolutePath, System.IO.FileMode.Create))
                            {
                                // PNG is lossless, so the quality value 90 has no effect;
                                // saveComplete is true only if Compress reports success.
                                saveComplete = image.Compress(Bitmap.CompressFormat.Png, 90, output);
                            }
                            Log.Info("LOGO", "Logo saved: " + imageFile);
                        }
                        catch (IOException e)
                        {
                            // Java and .NET IOException types are both caught because the file is
                            // written through a .NET FileStream inside Java file handling.
                            Log.Debug("tag", "Can't save image", e);
                        }
                        catch (System.IO.IOException e)
                        {
                            Log.Debug("tag", "Can't save image", e);
                        }
                    }
                }
            }
            catch (MalformedURLException ex)
            {
                ex.PrintStackTrace();
            }
            catch (IOException ex)
            {
                ex.PrintStackTrace();
            }
            // The result is always null; the outcome travels through saveComplete instead.
            return null;
        }
        protected override void OnPostExecute(Java.Lang.Void result)
        {
            //Only load the saved image if the save was sucessful
            if (saveComplete == true)
            {
                // Saved only after a successful write, so a failed download keeps the previous
                // logo name.
                Preferences.GetInstance(context).SaveStringPreference("pharmacyLogoName", pharmacyLogoName);
                MedLogger.I("MainScreen", "Loaded new pharmacy image: " + pharmacyLogoName);

                if (Utilities.IsTablet(context))
                    context.layoutScreen.SetupTabletLogoImageView(context.pharmacyService.GetPharmacyLogo());
            }               
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
            base.OnPostExecute(result);
        }

    }

}
