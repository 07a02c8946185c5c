// The device jobs: the script photo, the WebView's file chooser, the barcode scanner and location.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Android.Host;
using Android.Media;
using JalnoTec.Core.Constants;
using SkiaSharp;
using Xunit;
using Build = Android.OS.Build;

namespace JalnoTec.Tests
{
    public class CameraBarcodeLocationTests
    {
        // A JPEG of width x height, its left half red and its right half blue, with an EXIF
        // orientation tag in an APP1 segment.
        static string Jpeg(int width, int height, int orientation)
        {
            using var bitmap = new SKBitmap(width, height);
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.Red);
                // The blue half's width is width - width / 2, so an odd width still leaves no red
                // column on the right edge.
                canvas.DrawRect(width / 2, 0, width - width / 2, height, new SKPaint { Color = SKColors.Blue });
            }
            var jpeg = bitmap.Encode(SKEncodedImageFormat.Jpeg, 95).ToArray();
            byte[] tiff = { 0x4D, 0x4D, 0, 42, 0, 0, 0, 8, 0, 1, 0x01, 0x12, 0, 3, 0, 0, 0, 1, 0, (byte)orientation, 0, 0, 0, 0, 0, 0, 0, 0 };
            // The APP1 length counts its own 2 bytes plus the 6-byte "Exif\0\0" header: 8 + 28 =
            // 36, which fits in the low byte.
            var app1 = new byte[] { 0xFF, 0xE1, 0, (byte)(8 + tiff.Length) }.Concat("Exif\0\0"u8.ToArray()).Concat(tiff);
            var file = Path.Combine(Directory.CreateTempSubdirectory("jalnotec-photo-").FullName, "photo.jpg");
            // The APP1 segment goes right after the 2-byte start-of-image marker, before the
            // encoder's own segments.
            File.WriteAllBytes(file, jpeg.Take(2).Concat(app1).Concat(jpeg.Skip(2)).ToArray());
            return file;
        }

        /// <summary>
        /// Takes the JSON data of the first message posted to this callback, stopping where the
        /// option object starts.
        /// </summary>
        static string Posted(string shown, string callback) =>
            Regex.Match(shown, "\"callback\":\"" + callback + "\",\"data\":(.*?),\"option\":\\{\"id\"").Groups[1].Value;

        [Fact]
        public void Script_photo_is_taken_after_the_permissions_and_posted_once()
        {
            using (var phone = new Phone())
            {
                phone.Action("WebViewReady");
                // With no request id, the app asks for nothing and shows nothing.
                Assert.Equal("", phone.Action("TakeScriptPhoto", "token", ""));
                Assert.Contains("allow CAMERA?", phone.Action("TakeScriptPhoto", "token", "7"));
                // Permissions are asked one at a time: the storage prompt comes only after the
                // camera is granted. The default SDK is 34, so it asks for READ_MEDIA_IMAGES.
                Assert.Contains("allow READ_MEDIA_IMAGES?", phone.Do(() => Device.Permit("CAMERA", true)));
                var camera = phone.Do(() => Device.Permit("READ_MEDIA_IMAGES", true));
                // The camera writes to a content URI from the app's file provider, and its result
                // comes back under request code 2001.
                Assert.Matches(@"Activity starts: android.media.action.IMAGE_CAPTURE \{output=content://[\w.]+\.provider/root/\S+\.jpg.*\(for result 2001\)", camera);
                // While the camera is open, a second request shows nothing.
                Assert.Equal("", phone.Action("TakeScriptPhoto", "token", "8"));
                var shown = phone.Do(() => Device.Photo(Jpeg(400, 300, 1)));
                // The data is a quoted base64 string, and "/9j/" is how a JPEG's first bytes look
                // in base64.
                Assert.StartsWith("\"/9j/", Posted(shown, "TakeScriptPhoto"));
                // The camera's file is deleted once the photo has been posted.
                Assert.False(File.Exists(Regex.Match(camera, @"/root(/\S+\.jpg)").Groups[1].Value));
            }
        }

        // A photo that is no image: the app's error, an empty photo, and the camera can open again.
        [Fact]
        public void A_photo_that_is_no_image_shows_the_error_and_posts_an_empty_photo()
        {
            using (var phone = new Phone())
            {
                phone.Do(() => { Device.Permit("CAMERA", true); Device.Permit("READ_MEDIA_IMAGES", true); });
                phone.Action("TakeScriptPhoto", "token", "7");
                var text = Path.GetTempFileName();
                File.WriteAllText(text, "no image");
                var shown = phone.Do(() => Device.Photo(text));
                Assert.Contains("Dialog: Snap-n-Send Error | Failed to read file.", shown);
                Assert.Equal("\"\"", Posted(shown, "TakeScriptPhoto"));
                // A failed photo does not block the next request. With both permissions held, the
                // camera starts at once.
                Assert.Contains("IMAGE_CAPTURE", phone.Action("TakeScriptPhoto", "token", "8"));
            }
        }

        // The photo is turned by its EXIF orientation, then scaled to 1024 px on its short side.
        [Theory]
        [InlineData(400, 300, 1, 1365, 1024, "left")]
        [InlineData(400, 300, 6, 1024, 1365, "top")]
        [InlineData(400, 300, 8, 1024, 1365, "bottom")]
        [InlineData(300, 400, 3, 1024, 1365, "right")]
        public void Photo_is_turned_by_exif_and_scaled_to_1024_on_its_short_side(int width, int height, int orientation, int postedWidth, int postedHeight, string redSide)
        {
            using (var phone = new Phone())
            {
                phone.Do(() => { Device.Permit("CAMERA", true); Device.Permit("READ_MEDIA_IMAGES", true); });
                phone.Action("TakeScriptPhoto", "token", "7");
                var data = Posted(phone.Do(() => Device.Photo(Jpeg(width, height, orientation))), "TakeScriptPhoto");
                using var posted = SKBitmap.Decode(Convert.FromBase64String(data.Trim('"')));
                Assert.Equal((postedWidth, postedHeight), (posted.Width, posted.Height));
                // The sample points sit 1% in from an edge, away from the red and blue seam that
                // JPEG blurs.
                var (x, y) = redSide switch { "left" => (0.01, 0.5), "right" => (0.99, 0.5), "top" => (0.5, 0.01), _ => (0.5, 0.99) };
                var pixel = posted.GetPixel((int)(x * postedWidth), (int)(y * postedHeight));
                // The thresholds are loose because both encodes are lossy.
                Assert.True(pixel.Red > 200 && pixel.Blue < 60, redSide + " is " + pixel);
            }
        }

        // Camera, then READ_MEDIA_IMAGES on SDK 33+ or WRITE_EXTERNAL_STORAGE below; a refusal or a
        // cancelled camera gives the page an empty string.
        [Theory]
        [InlineData(34, "CAMERA")]
        [InlineData(34, "READ_MEDIA_IMAGES")]
        [InlineData(30, "WRITE_EXTERNAL_STORAGE")]
        [InlineData(30, null)]
        public void Refused_permission_or_cancelled_camera_posts_an_empty_photo(int sdk, string refused)
        {
            // SDK 33 and up asks for READ_MEDIA_IMAGES, and lower SDKs ask for
            // WRITE_EXTERNAL_STORAGE.
            var second = sdk >= 33 ? "READ_MEDIA_IMAGES" : "WRITE_EXTERNAL_STORAGE";
            // SdkInt is static. The finally block puts it back to UpsideDownCake (34) for the
            // following tests.
            Build.VERSION.SdkInt = (Android.OS.BuildVersionCodes)sdk;
            try
            {
                using (var phone = new Phone())
                {
                    phone.Action("TakeScriptPhoto", "token", "7");
                    // Refusing the camera ends the job before the storage prompt is shown.
                    var shown = phone.Do(() => Device.Permit("CAMERA", refused != "CAMERA"));
                    if (refused != "CAMERA")
                    {
                        Assert.Contains("allow " + second + "?", shown);
                        shown = phone.Do(() => Device.Permit(second, refused != second));
                    }
                    if (refused == null)
                    {
                        Assert.Contains("IMAGE_CAPTURE", shown);
                        // Back cancels the open camera, which counts as no photo.
                        shown = phone.Do(Device.Back);
                    }
                    Assert.Equal("\"\"", Posted(shown, "TakeScriptPhoto"));
                    // The toast appears only after a refusal and names the refused kind, camera or
                    // storage. A cancelled camera shows no toast.
                    Assert.Equal(refused != null, shown.Contains("Toast: User denied permission to access " + (refused == "CAMERA" ? "camera" : "storage")));
                }
            }
            finally
            {
                Build.VERSION.SdkInt = Android.OS.BuildVersionCodes.UpsideDownCake;
            }
        }

        [Theory]
        [InlineData("image/*", false, "android.intent.action.PICK image/*", true)]
        [InlineData("video/*", false, "android.intent.action.GET_CONTENT video/*", false)]
        [InlineData("image/*", true, "android.media.action.IMAGE_CAPTURE {output=", true)]
        public void File_chooser_hands_the_chosen_uri_or_nothing_to_the_page(string accept, bool capture, string chooser, bool ok)
        {
            using (var phone = new Phone())
            {
                phone.Do(() => { Device.Permit("CAMERA", true); Device.Permit("WRITE_EXTERNAL_STORAGE", true); });
                Assert.Matches("Activity starts: " + (capture ? "" : "android.intent.action.CHOOSER {android.intent.extra.INTENT={") + Regex.Escape(chooser) + @".*\(for result 124\)", phone.Do(() => Screen.ChooseFile(accept, capture)));
                var shown = phone.Do(() => Device.Result(124, ok));
                Assert.Matches(ok ? @"WebView file chooser gets content://\S+/root/\S+" + (accept == "video/*" ? "mp4" : "jpg") : "WebView file chooser gets nothing", shown);
            }
        }

        // Camera permission, the scanner, then the code to the page with a beep in normal ringer
        // mode only; a refused camera or a closed scanner gives {}.
        [Theory]
        [InlineData(true, RingerMode.Normal, "9300675024235")]
        [InlineData(true, RingerMode.Vibrate, "4006381333931")]
        [InlineData(true, RingerMode.Normal, null)]
        [InlineData(false, RingerMode.Normal, null)]
        public void Barcode_is_scanned_after_the_camera_permission(bool permit, RingerMode ringer, string text)
        {
            // RingerMode is static and is restored in the finally block.
            Device.RingerMode = ringer;
            try
            {
                using (var phone = new Phone())
                {
                    Assert.Contains("allow CAMERA?", phone.Action("BarcodeScanner", "", "5"));
                    var shown = phone.Do(() => Device.Permit("CAMERA", permit));
                    Assert.Equal(permit, shown.Contains("Barcode scanner opens"));
                    // The scanner opens only with the camera permission. A null text closes it
                    // with Back instead of scanning.
                    shown += permit ? phone.Do(() => { if (text != null) Device.Scan(text); else Device.Back(); }) : "";
                    Assert.Equal(text == null ? "{}" : "{\"code\":2004,\"barcode\":\"" + text + "\"}", Posted(shown, "BarcodeScanner"));
                    // The beep needs both a scanned code and normal ringer mode. Vibrate mode
                    // scans silently.
                    Assert.Equal(ringer == RingerMode.Normal && text != null, shown.Contains("Sound plays: raw/beep"));
                }
            }
            finally
            {
                Device.RingerMode = RingerMode.Normal;
            }
        }

        [Fact]
        public void Gps_location_is_posted_kept_for_directions_and_followed_until_toggled_off()
        {
            using (var phone = new Phone())
            {
                phone.Action("WebViewReady");
                // Both location permissions are asked for in one prompt.
                Assert.Contains("allow ACCESS_FINE_LOCATION, ACCESS_COARSE_LOCATION?", phone.Action("GetGpsLocation", "", "3"));
                phone.Do(() => Device.Permit("ACCESS_FINE_LOCATION", true));
                Assert.Contains("Location in use", phone.Do(() => Device.Permit("ACCESS_COARSE_LOCATION", true)));
                var shown = phone.Do(() => Device.Location(-33.8688, 151.2093));
                Assert.Equal("{\"latitude\":-33.8688,\"longitude\":151.2093}", Posted(shown, "GetGpsLocation"));
                // Besides the callback answer, each fix is also pushed to the page as an
                // UpdateLocation message.
                Assert.Contains("\"kind\":\"UpdateLocation\",\"value\":{\"latitude\":-33.8688,\"longitude\":151.2093}", shown);
                Assert.Equal(-33.8688, Global.AppStateSettings.MyLocation_Latitude);
                // An empty status means location is granted and switched on.
                Assert.Equal("\"\"", Posted(phone.Action("GpsLocationStatus"), "GpsLocationStatus"));
                // With updates stopped by "0", the later fix at -33.9 is neither pushed nor kept.
                Assert.Contains("Location no longer in use", phone.Action("ToggleGPS", "0"));
                Assert.DoesNotContain("UpdateLocation", phone.Do(() => Device.Location(-33.9, 151.3)));
                // Any other argument starts updates again and runs that argument as script in the
                // WebView.
                shown = phone.Action("ToggleGPS", "window.gpsOn()");
                Assert.True(shown.Contains("Location in use") && shown.Contains("WebView runs window.gpsOn()"), shown);
                // Directions start from the kept fix, -33.8688,151.2093, and not from the fix that
                // came while updates were off.
                Assert.Contains("maps?saddr=-33.8688,151.2093&daddr=Town Hall", phone.Action("SpawnMapDirections", "Town Hall"));
            }
        }

        // With the permission at the start, the network's last location is taken when the splash goes.
        [Fact]
        public void Network_location_is_taken_when_the_page_is_ready()
        {
            using (var phone = new Phone())
            {
                // The permission and a last known fix exist before the page loads, and the fix is
                // pushed on WebViewReady.
                phone.Do(() => { Device.Permit("ACCESS_COARSE_LOCATION", true); Device.Location(51.5072, -0.1276); });
                Assert.Contains("\"kind\":\"UpdateLocation\",\"value\":{\"latitude\":51.5072,\"longitude\":-0.1276}", phone.Action("WebViewReady"));
                Assert.Contains("maps?saddr=51.5072,-0.1276&daddr=", phone.Action("SpawnMapDirections", "Town Hall"));
            }
        }

        // A refused permission or the device's location turned off: {} and the status rejected.
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void Refused_or_switched_off_location_answers_empty_and_rejected(bool permit, bool locationOn)
        {
            // LocationEnabled is static and is restored in the finally block.
            Device.LocationEnabled = locationOn;
            try
            {
                using (var phone = new Phone())
                {
                    var shown = phone.Action("GetGpsLocation", "", "3");
                    shown += phone.Do(() => { Device.Permit("ACCESS_FINE_LOCATION", permit); Device.Permit("ACCESS_COARSE_LOCATION", permit); });
                    Assert.Equal("{}", Posted(shown, "GetGpsLocation"));
                    Assert.Equal("\"RejectedGlobally\"", Posted(phone.Action("GpsLocationStatus"), "GpsLocationStatus"));
                }
            }
            finally
            {
                Device.LocationEnabled = true;
            }
        }
    }
}
