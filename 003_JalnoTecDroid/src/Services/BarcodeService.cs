/*
 * Scans a barcode with the ZXing camera scanner and reports to the web view under the
 * "BarcodeScanner" action. BarcodeScan requests permissions if needed, runs the scanner and passes
 * non-empty text to BarcodeScanResults. BarcodeScanResults beeps when the ringer is in normal mode
 * and posts the code and barcode. A denied camera or an empty scan posts an empty object instead.
 */
using Android.Media;
using Android.Runtime;
using Android.Widget;
using AndroidX.Core.Content;
using Java.Lang;
using JalnoTec.Core.Constants;
using ZXing.Mobile;

namespace JalnoTec.Droid.Services
{
    public class BarcodeService
    {
        private MainActivity mainActivity;

        public BarcodeService(MainActivity mainActivity) 
        {
            this.mainActivity = mainActivity;
        }

        /// <summary>
        /// Only the barcode-scan result code posts data; any other code shows a short toast and
        /// sends nothing to the web view.
        /// </summary>
        private void BarcodeScanResults(int code, string content)
        {
            if (code == Global.ACTIVITY_RESULT_CODE_BARCODE_SCAN)
            {
                AudioManager audio = (AudioManager)mainActivity.GetSystemService(Android.Content.Context.AudioService);

                // Silent and vibrate modes skip the beep, but the result is still posted.
                if (audio.RingerMode == RingerMode.Normal)
                {
                    MediaPlayer player = MediaPlayer.Create(mainActivity, Resource.Raw.beep);
                    player.Start();
                }

                mainActivity.PostActionToWebView<object>("BarcodeScanner", new { code = code, barcode = content });
            }
            else
            {
                Toast.MakeText(MainActivity.context, $"No scan data received!", ToastLength.Short).Show();
            }
        }

        public async void BarcodeScan()
        {
            if (ZXing.Net.Mobile.Android.PermissionsHandler.NeedsPermissionRequest(mainActivity))
            {
                await ZXing.Net.Mobile.Android.PermissionsHandler.RequestPermissionsAsync(mainActivity);
            }

            // Checked again after the request because the user may have refused it; without the
            // grant the web view gets an empty payload and no scanner opens.
            var cameraPermission = ContextCompat.CheckSelfPermission(mainActivity, Android.Manifest.Permission.Camera);

            if (cameraPermission != Android.Content.PM.Permission.Granted)
            {
                mainActivity.PostActionToWebView<object>("BarcodeScanner", new { });
            }
            else
            {
                MobileBarcodeScanner barcodeScanner = new MobileBarcodeScanner();
                barcodeScanner.BottomText = Core.Constants.Constants.ScannerText;
                ZXing.Result result = await barcodeScanner.Scan();

                if (result != null && !string.IsNullOrEmpty(result.Text))
                {
                    BarcodeScanResults(Global.ACTIVITY_RESULT_CODE_BARCODE_SCAN, result.Text);
                }
                else
                {
                    mainActivity.PostActionToWebView<object>("BarcodeScanner", new { });
                }
            }
        }
    }
}
