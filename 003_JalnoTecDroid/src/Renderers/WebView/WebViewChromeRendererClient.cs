/*
 * Handles browser-chrome events for the app's web view: script alerts become toasts, console
 * messages go to the log, load progress drives a startup progress bar until the web view is marked
 * ready, and file inputs open a camera-or-picker chooser. For uploads it keeps the page's
 * callback, a temporary output URI and, when a permission is missing, the pending chooser on
 * MainActivity's FileUploadCallback, FileUploadURI and cameraIntent fields. Otherwise it starts
 * the chooser with request code 124.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Android.Util;
using Android.Webkit;
using Android.Widget;
using Java.IO;
using static JalnoTec.Core.Constants.Global;
using JalnoTec.Droid.Settings;
using JalnoTec.Droid.Utils;
using System;
using System.Linq;
using Java.Util;
using static Android.Webkit.WebChromeClient;

namespace JalnoTec.Droid.Renderers.WebView
{
    public class WebViewChromeRendererClient : WebChromeClient
    {
        private MainActivity mainActivity;
        private Android.Widget.RelativeLayout flMain;

        public WebViewChromeRendererClient(MainActivity mainActivity, Android.Widget.RelativeLayout flMain)
        {
            this.flMain = flMain;
            this.mainActivity = mainActivity;
        }

        public override bool OnJsAlert(Android.Webkit.WebView view, string url, string message, JsResult result)
        {
            Toast.MakeText(mainActivity, message, ToastLength.Short).Show();
            // The base call returns false, so WebView also shows its default alert dialog after
            // the toast.
            return base.OnJsAlert(view, url, message, result);
        }

        public override bool OnConsoleMessage(ConsoleMessage msg)
        {
            // Every console message, not only errors, is logged under this label; returning true
            // marks the message as handled.
            Log.Info("MAINSCREEN", "JS ERROR!!: " + msg.Message());
            base.OnConsoleMessage(msg);
            return true;
        }

        public override void OnProgressChanged(Android.Webkit.WebView view, int newProgress)
        {
            // Until WEB_VIEW_READY is set, each progress value from 0 to 100 updates the loading
            // text and bar; a missing view is skipped.
            if (!AppStateSettings.WEB_VIEW_READY)
            {
                TextView loadingText = (TextView)flMain.FindViewById(Resource.Id.loadingText);
                if (loadingText != null)
                    loadingText.SetText(Resource.String.configuring);
                ProgressBar progress = (ProgressBar)flMain.FindViewById(Resource.Id.webViewInitProgressBar);
                if (progress != null)
                    progress.Progress = newProgress;
            }
            base.OnProgressChanged(view, newProgress);
        }

        public override void OnGeolocationPermissionsShowPrompt(String origin, GeolocationPermissions.ICallback callback)
        {
            callback.Invoke(origin, true, false);
        }

        public override bool OnShowFileChooser(Android.Webkit.WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            // Only one upload can be pending, so an earlier callback is answered with null first;
            // WebView needs each callback answered before it opens another chooser.
            if (mainActivity.FileUploadCallback != null)
            {
                mainActivity.FileUploadCallback.OnReceiveValue(null);
                mainActivity.FileUploadCallback = null;
            }

            mainActivity.FileUploadCallback = filePathCallback;

            string[] mimeTypes = fileChooserParams.GetAcceptTypes();

            string format = ".jpg"; //Default extension

            Intent chooserIntent = null, takePictureIntent = null, takeVideoIntent = null, contentSelectionIntent = null;

            if (mimeTypes.Any(x => x.ToLower().Contains("video")))
            {
                chooserIntent = takeVideoIntent = new Intent(Android.Provider.MediaStore.ActionVideoCapture);
                format = ".mp4";

                contentSelectionIntent = new Intent(Intent.ActionGetContent);
                contentSelectionIntent.AddCategory(Intent.CategoryOpenable);
                contentSelectionIntent.SetType("video/*");
                string[] extraMimeTypes = new string[] { "video/3gpp", "video/mp4", "video/m4v" };
                contentSelectionIntent.PutExtra(Intent.ExtraMimeTypes, extraMimeTypes);

                // The chooser lists the video picker and adds video capture as an extra initial
                // choice.
                chooserIntent = Intent.CreateChooser(contentSelectionIntent, "Select a source");
                chooserIntent.PutExtra(Intent.ExtraInitialIntents, new Intent[] { takeVideoIntent });
            }
            else
            {
                chooserIntent = takePictureIntent = new Intent(MediaStore.ActionImageCapture);
                // When the page asks for capture, only the camera intent is launched and
                // contentSelectionIntent stays null.
                if (!fileChooserParams.IsCaptureEnabled)
                {
                    contentSelectionIntent = new Intent(Intent.ActionPick);
                    contentSelectionIntent.SetType("image/*");
                    string[] extraMimeTypes = new string[] { "image/jpeg", "image/png" };
                    contentSelectionIntent.PutExtra(Intent.ExtraMimeTypes, extraMimeTypes);

                    chooserIntent = Intent.CreateChooser(contentSelectionIntent, "Select a source");
                    chooserIntent.PutExtra(Intent.ExtraInitialIntents, new Intent[] { takePictureIntent });
                }
            }

            // If nothing can handle the intent, the callback is dropped and false tells WebView
            // that no chooser was shown.
            if (chooserIntent.ResolveActivity(mainActivity.PackageManager) != null)
            {
                try
                {
                    File dir = mainActivity.ExternalCacheDir;
                    // The temporary file gets a random GUID name in the external cache; the
                    // FileProvider authority is the package name plus ".provider".
                    File file = File.CreateTempFile(string.Format("{0}", Guid.NewGuid()), format, dir);
                    mainActivity.FileUploadURI = FileProvider.GetUriForFile(mainActivity, Utilities.GetPackageName() + ".provider", file);

                    // Capture output is set on the inner intents only when a chooser wraps them;
                    // in the capture-only case the chooser is the camera intent itself and gets
                    // EXTRA_OUTPUT below.
                    if (contentSelectionIntent != null)
                    {
                        (takeVideoIntent ?? takePictureIntent).PutExtra(MediaStore.ExtraOutput, mainActivity.FileUploadURI);
                        contentSelectionIntent.PutExtra(MediaStore.ExtraOutput, mainActivity.FileUploadURI);
                    }

                    chooserIntent.PutExtra(MediaStore.ExtraOutput, mainActivity.FileUploadURI);
                    chooserIntent.PutExtra("android.intent.extra.screenOrientation", (int)mainActivity.Resources.Configuration.Orientation);

                    // From API 23 the camera permission is checked first and then storage write;
                    // at most one is requested per call, and the chooser is kept in cameraIntent
                    // meanwhile.
                    if ((int)Build.VERSION.SdkInt >= 23)
                    {
                        if (ContextCompat.CheckSelfPermission(mainActivity, Android.Manifest.Permission.Camera) != Permission.Granted)
                        {
                            mainActivity.cameraIntent = chooserIntent;
                            ActivityCompat.RequestPermissions(mainActivity, new string[] { Android.Manifest.Permission.Camera }, Services.LocationServices.MYCAMERA_REQUEST_CODE);
                        }
                        else if (ContextCompat.CheckSelfPermission(mainActivity, Android.Manifest.Permission.WriteExternalStorage) != Permission.Granted)
                        {
                            mainActivity.cameraIntent = chooserIntent;
                            ActivityCompat.RequestPermissions(mainActivity, new string[] { Android.Manifest.Permission.WriteExternalStorage }, Services.LocationServices.MYWRITER_REQUEST_CODE);
                        }
                        else
                            mainActivity.StartActivityForResult(chooserIntent, 124);
                    }
                    else
                        mainActivity.StartActivityForResult(chooserIntent, 124);
                }
                catch
                {
                    // Any exception while creating the file or starting the intent clears the
                    // callback, shows a toast and reports that no chooser was shown.
                    mainActivity.FileUploadCallback = null;
                    Toast.MakeText(mainActivity, "Cannot open camera.", ToastLength.Long).Show();
                    return false;
                }
            }
            else
            {
                mainActivity.FileUploadCallback = null;
                return false;
            }

            // True tells WebView to wait for FileUploadCallback to be answered.
            return true;
        }
    }
}
