/*
 * Shows a rating dialog without a title, built from the rate_app layout with three buttons: one
 * opens this app's store page, one runs Utilities.LikeUsOnFacebook, and one closes the dialog. The
 * handlers share the dialog field that OnCreateDialog sets, and it is in place before any button
 * can be clicked.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using JalnoTec.Droid.Utils;
using Java.Lang;

namespace JalnoTec.Droid.Controls
{
    public class RateAppDialogFragment : AndroidX.AppCompat.App.AppCompatDialogFragment
    {

        private Dialog dialog;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            dialog = new Dialog(this.Activity);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            dialog.SetContentView(Resource.Layout.rate_app);
            ImageButton buttonFacebook = (ImageButton)dialog.FindViewById(Resource.Id.button_facebook);
            Button buttonRate = (Button)dialog.FindViewById(Resource.Id.button_play);
            Button buttonIgnore = (Button)dialog.FindViewById(Resource.Id.button_ignore);
            buttonFacebook.Click += OnClickFacebookButton;
            buttonRate.Click += OnClickPlayButton;
            buttonIgnore.Click += OnClickIgnoreButton;

            return dialog;
        }

        private void OnClickIgnoreButton(object sender, EventArgs e)
        {
            dialog.Dismiss();
        }

        private void OnClickPlayButton(object sender, EventArgs e)
        {
            try
            {
                // A market: URI with this package name opens the app's store listing in whatever
                // app handles that scheme.
                Android.Net.Uri uri = Android.Net.Uri.Parse("market://details?id=" + Activity.PackageName);
                Intent intent = new Intent(Intent.ActionView, uri);
                StartActivity(intent);
            }
            catch (ActivityNotFoundException exception)
            {
                // When no installed app handles the market: scheme, a short toast is shown
                // instead; the dialog is dismissed either way.
                Toast.MakeText(Activity, "Google Play not found.", ToastLength.Short).Show();
                Log.Info("Exception", exception.Message);
            }
            dialog.Dismiss();

        }

        private void OnClickFacebookButton(object sender, EventArgs e)
        {
            // The dialog stays open after this button.
            Utilities.LikeUsOnFacebook();
        }


    }
}
