/*
 * Static helpers for the Android side of a hybrid app. They turn objects into a single-quoted
 * JSON-like text for the web view and trim or probe bitmaps. Other helpers read the first line of
 * a URL's response, convert DIP sizes and screen-size classes into scale factors, and read image
 * rotation from EXIF with a MediaStore fallback. Brand names pick gradient colors and the Facebook
 * page that gets opened. XMLUtils flattens a DOM document into a depth-first list of elements, and
 * its lookups match names case-insensitively and read a node's value or first text child. The only
 * mutable shared state is DIP_SCALE, filled on the first DipsToPx call.
 */
using System;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using Android.App;
using Android.Content;
using Android.Database;
using Android.Media;
using Android.Net;
using Android.Provider;
using Android.Runtime;
using Android.Telephony;
using Android.Util;
using Android.Webkit;
using Android.Widget;
using Android.Graphics;
using AndroidX.Core.Content;
using Java.IO;
using Java.Net;
using Java.Util;
using JalnoTec.Core.Constants;
using JalnoTec.Core.Models;
using JalnoTec.Droid.Settings;
using Org.W3c.Dom;
using Xamarin.Essentials;
using Color = Android.Graphics.Color;
using Uri = Android.Net.Uri;

namespace JalnoTec.Droid.Utils
{
    /// <summary>
    /// This class includes different tools which are used in the Hybrid App. 
    /// e.g. different functions for marshalling/unmarshalling, to get information about the device or 2 special DIP calculation functions.
    /// DIP = "density independent pixels" -> To create a graphically view with relative size on multiple devices.
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// The value -1 means the density has not been read yet. DipsToPx replaces it on its first
        /// call and keeps it for the process, so the density of any later context is never
        /// consulted.
        /// </summary>
        private static float DIP_SCALE = -1.0f;

        /// <summary>
        /// Wraps the call in an anonymous object tagged with source "xamarin". For example,
        /// ConvertToActionWebview("open", 5) gives {'source': 'xamarin','actionKey':
        /// 'open','actionData': 5,'actionOption': null}, with properties in the order reflection
        /// returns them.
        /// </summary>
        public static string ConvertToActionWebview(string function, object data, object option = null)
        {
            return ConvertObjectToString(new { source = "xamarin", actionKey = function, actionData = data, actionOption = option });
        }

        /// <summary>
        /// Builds a JSON-like string from the public instance properties, recursing into nested
        /// objects and arrays. Names and strings are wrapped in single quotes and nothing is
        /// escaped, so a value that holds a quote breaks the output. A null object gives the text
        /// null.
        /// </summary>
        public static string ConvertObjectToString(object obj)
        {
            // A top-level null becomes the bare text null, and recursion relies on this for null
            // array items.
            if (obj == null) { return "null"; }

            string json = "{";
            // Only public instance properties are read; fields are skipped, so an object with only
            // public fields turns into {}.
            PropertyInfo[] properties = obj.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            for (int i = 0; i < properties.Length; i++)
            {
                PropertyInfo pi = properties[i];
                // The text is still just "{" only before the first property, so a comma goes in
                // front of every property but the first and there is no trailing comma.
                if (!"{".Equals(json))
                {
                    json += ",";
                }

                var value = pi.GetValue(obj);
                // The switch uses the runtime type of the value, not the declared property type. A
                // null value has no type name and falls to the default branch, which writes null.
                // Every array, typed ones such as string[] too, takes the array branch.
                var typeName = value is System.Array ? "Object[]" : value?.GetType().Name;
                switch (typeName)
                {
                    case "Object[]":
                        {
                            json += "'" + pi.Name + "': [";
                            bool first = true;
                            // Items are separated by commas with no spaces. String items are
                            // quoted and every other item is recursed into. An int[] {1, 2} gives
                            // [{},{}], because Int32 has no public instance properties, and a null
                            // item gives null.
                            foreach (var item in (value as System.Array))
                            {
                                // Append comma except for the 1st iteration
                                if (first)
                                {
                                    first = false;
                                }
                                else
                                {
                                    json += ",";
                                }
                                json += item is string ? "'" + item + "'" : ConvertObjectToString(item);
                            }
                            json += "]";
                        }
                        break;

                    case "String":
                    case "char":
                        // The value is placed between single quotes as it is, so an empty string
                        // gives ''.
                        json += "'" + pi.Name + "': '" + value?.ToString() + "'";
                        break;

                    case "Int32":
                    case "Int16":
                    case "Int64":
                    case "Decimal":
                    case "Single":
                    case "Double":
                    case "DateTime":
                        // Numbers and DateTime are written unquoted through ToString, which
                        // follows the current culture. A Double 1.5 prints as 1,5 where the
                        // decimal separator is a comma, and a DateTime prints with spaces and
                        // slashes or dots.
                        json += "'" + pi.Name + "': " + value?.ToString() + "";
                        break;

                    case "Boolean":
                        // Boolean.ToString gives True or False, and lowercasing turns that into
                        // true or false.
                        json += "'" + pi.Name + "': " + value.ToString().ToLower();
                        break;

                    default:
                        // Every other non-null type is recursed into as an object. Enums, Guid and
                        // other types without public instance properties therefore come out as {}.
                        json += "'" + pi.Name + "': " + (value == null ? "null" : ConvertObjectToString(value)) + "";
                        break;

                }
            }
            json += "}";

            return json;
        }

        /// <summary>
        /// Scans the lower half from the bottom row upward to find the lowest row that holds
        /// content. If blank rows lie below it, the content is moved down on a new bitmap of the
        /// same size. For example, with Height 100 and content ending at row 79, height becomes 79.
        /// The source rows 0 to 78 are then drawn into rows 21 to 99, which leaves the top 21 rows
        /// transparent. Without a content row in the lower half, or with content on the last row,
        /// the input bitmap is returned unchanged.
        /// </summary>
        public static Bitmap TrimBottom(Bitmap b)
        {
            int height = 0;

            if (b.Height > 0)
            {
                // The loop stops above the middle row (y > Height / 2), so content found only in
                // the top half leaves height at 0. With a Height of 1 the loop does not run.
                for (int y = b.Height - 1; y > b.Height / 2; y--)
                {
                    var rowIsBlank = true;
                    for (int x = 0; x < b.Width; x++)
                    {
                        var pix = b.GetPixel(x, y);
                        int a = Color.GetAlphaComponent(pix);
                        int redValue = Color.GetRedComponent(pix);
                        int blueValue = Color.GetBlueComponent(pix);
                        int green = Color.GetGreenComponent(pix);

                        // A pixel counts as content only when it is not pure white and is nearly
                        // opaque (alpha above 250). White pixels and translucent pixels of any
                        // color count as blank.
                        if (redValue < 255 || blueValue < 255 || green < 255)
                        {
                            if (a > 250)
                            {
                                rowIsBlank = false;
                                break;
                            }
                        }
                    }

                    if (!rowIsBlank)
                    {
                        height = y;
                        break;
                    }
                }
            }

            // height 0 means nothing was found, and Height - 1 means content reaches the bottom;
            // neither case needs moving.
            if (height != 0 && height != b.Height - 1)
            {
                var r1 = new Rect(0, 0, b.Width, height);
                var r2 = new Rect(0, b.Height - height, b.Width, b.Height);
                // The result is a new ARGB_8888 bitmap; the input bitmap is not changed or
                // recycled here.
                var bm = Bitmap.CreateBitmap(b.Width, b.Height, Bitmap.Config.Argb8888);
                Canvas canvas = new Canvas(bm);
                canvas.DrawBitmap(b, r1, r2, null);
                return bm;
            }

            return b;
        }

        /// <summary>
        /// This functions opens a given url (GET request) and returns the result of this request.
        /// </summary>
        /// <param name="pURL"> String which represent a specific url with query parameters.</param>
        /// <returns>A string with the result of the url request</returns>
        public static string GetContentOfUrl(string pURL)
        {
            String lResponse = null;

            try
            {
                // The connect timeout is 2 s and the read timeout is 15 s. Exceptions other than
                // the two caught below, such as a SecurityException, reach the caller.
                var url = new URL(pURL);
                var connection = (HttpURLConnection)url.OpenConnection();
                //add request header
                connection.RequestMethod = "GET";
                connection.ConnectTimeout = 2000;
                connection.ReadTimeout = 15000;

                // DoOutput stays false: set to true, HttpURLConnection switches a GET to POST on some
                // implementations.
                connection.DoOutput = false;
                connection.DoInput = true;

                InputStreamReader inputStream = new InputStreamReader(connection.InputStream);
                BufferedReader buffered = new BufferedReader(inputStream);

                try
                {
                    // Only the first line of the body is read. An empty body gives null, and so
                    // does a malformed URL or an I/O error.
                    lResponse = buffered.ReadLine();
                }
                finally
                {
                    // The reader, the stream and the connection are closed even when ReadLine
                    // throws.
                    buffered.Close();
                    inputStream.Close();

                    connection.Disconnect();
                }
            }
            catch (MalformedURLException e)
            {
                e.PrintStackTrace();
            }
            catch (Java.IO.IOException e)
            {
                e.PrintStackTrace();
            }

            return lResponse;
        }

        /// <summary>
        /// Converts a size in DIP (density independent pixels) into real pixel
        /// </summary>
        /// <param name="dips"> A size in DIP</param>
        /// <param name="context">The current context</param>
        /// <returns>A size in real pixel</returns>
        public static int DipsToPx(int dips, Context context)
        {
            // The float is compared with a tolerance against the -1 marker, so the density is read
            // only once.
            if (Math.Abs(DIP_SCALE - (-1.0f)) < 0.01f)
                DIP_SCALE = context.Resources.DisplayMetrics.Density;
            // Adding 0.5 before Convert.ToInt32 pushes most fractional results upward. For
            // example, 10 dips at density 2.625 gives 26.25 + 0.5 = 26.75, which becomes 27
            // pixels.
            return Convert.ToInt32(dips * DIP_SCALE + 0.5f);
        }

        public static bool IsTablet(Context context)
        {
            // Always false, so GetScale(Context) never goes down the GetTabletScale path.
            return false;
        }

        public static double GetScreenInches(Context context)
        {
            DisplayMetrics dm = context.Resources.DisplayMetrics;
            // Pixel count divided by dots per inch gives the width and height in inches, and the
            // diagonal follows from Pythagoras. For example, 1080 × 1920 at 480 dpi gives 2.25 and
            // 4, and sqrt(5.0625 + 16) ≈ 4.59 inches.
            double x = Math.Pow(dm.WidthPixels / dm.Xdpi, 2);
            double y = Math.Pow(dm.HeightPixels / dm.Ydpi, 2);
            return Math.Sqrt(x + y);
        }

        /// <summary>
        /// Returns the scale factor for devices with different screen sizes
        /// </summary>
        /// <param name="forceMenuWidth">Whether we need the scale of the menu or not</param>
        /// <returns>A scale factor</returns>
        public static float GetScale(bool forceMenuWidth)
        {
            // The argument is ignored and every caller gets 1.
            return 1f;
        }
        /// <summary>
        /// Returns the scale factor for devices with different screen sizes/resolutions
        /// </summary>
        /// <param name="context">Needed for the current device resolution</param>
        /// <returns>A scale factor</returns>
        public static float GetScale(Context context)
        {
            if (IsTablet(context))
            {
                return GetTabletScale(context);
            }

            // The low four bits of ScreenLayout hold Android's screen size class: 1 small, 2
            // normal, 3 large, 4 xlarge. Large gives 1.5 and small gives 0.75. Normal, xlarge and
            // an undefined size (0) all give 1, because the tablet path is never taken.
            bool isSmall = ((int)context.Resources.Configuration.ScreenLayout
                   & 0xF) == 1;
            if (((int)context.Resources.Configuration.ScreenLayout
                 & 0xF) == 3)
            {
                return 1.5f;
            }
            if (isSmall)
            {
                return 0.75f;
            }

            return 1f;
        }
        /// <summary>
        /// Scales up/down width, text, etc. size depending on devices width, text, etc. resolution
        /// </summary>
        public static float GetTabletScale(Context context)
        {
            // On this path only xlarge, value 4, is scaled up. The large flag below is computed
            // but never affects the result.
            bool isXLarge = ((int)context.Resources.Configuration.ScreenLayout
                    & 0xF) == 4;

            bool isLarge = ((int)context.Resources.Configuration.ScreenLayout
                   & 0xF) == 3;

            if (isXLarge)
            {
                return 1.5f;
            }

            return 1f;
        }

        public static int GetVersion(Context context)
        {
            int myVersion = 0;
            try
            {
                // VersionCode is the integer build number, not the version name. Any Java
                // exception, such as a package not found, is logged and gives 0.
                myVersion = context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionCode;
            }
            catch (Java.Lang.Exception e)
            {
                Log.Info("Exception", e.Message);
            }
            return (myVersion);
        }

        /// <summary>
        /// Walks down the column at xPosition from yStartPosition and records the first and the
        /// last row whose pixel is not fully opaque. It returns {start, last − start}. For example,
        /// translucent rows 10 to 30 give {10, 20}. The rows between them need not be translucent.
        /// If fewer than two such rows are found, or the bitmap is empty, the result is {0, 0}.
        /// </summary>
        public static int[] FindAlphaStartAndHeight(Bitmap b, int xPosition, int yStartPosition)
        {
            if (b.Height > 0)
            {
                int alphaValStart = 0;
                int alphaValEnd = 0;

                for (int y = yStartPosition; y < b.Height; y++)
                {
                    var pix = b.GetPixel(xPosition, y);
                    int a = Color.GetAlphaComponent(pix);

                    // 0 doubles as the "not found yet" marker, so a translucent pixel at row 0 is
                    // not kept as the start. The next translucent row becomes the start instead.
                    if (a < 255 && alphaValStart == 0)
                    {
                        alphaValStart = y;
                    }
                    else if (a < 255)
                    {
                        alphaValEnd = y;
                    }
                }

                if (alphaValStart > 0 && alphaValEnd > 0)
                {
                    return new[] { alphaValStart, alphaValEnd - alphaValStart };
                }
            }

            return new int[2];
        }


        /// <summary>
        /// Repairs the "Unable to add window" WindowManager BadTokenException.
        /// Method designed for the android.app.AlertDialog class
        /// 
        /// Dismisses the alert dialog if needed and returns the information to start a new alert dialog or not
        /// </summary>
        /// <param name="alert"> The alert dialog</param>
        /// <param name="message"> Message of the alert dialog</param>
        /// <returns>True if a new dialog should be created. False else</returns>
        public static bool CompareAndDismissAlertDialog(AlertDialog alert, string message)
        {
            if (alert != null)
            {
                // If the shown dialog already has the same message, it stays open and false is
                // returned. Otherwise the dialog is dismissed and true tells the caller to create
                // a new one. A null alert also gives true.
                if (alert.FindViewById<TextView>(Android.Resource.Id.Message).Text
                    .Equals(message) && alert.IsShowing)
                    return false;
                else
                {
                    alert.Dismiss();
                    alert = null;
                }
            }

            return true;
        }

        public static int GetImageOrientation(Context context, string imagePath)
        {
            int exifRotation = GetOrientationFromExif(imagePath);

            // EXIF gives 0 for a normal orientation and -1 for a failure or an orientation it does
            // not handle. In both cases MediaStore is asked, and that lookup may insert a
            // MediaStore row for the file.
            if (exifRotation <= 0)
            {
                exifRotation = GetOrientationFromMediaStore(context, imagePath);
            }

            return exifRotation;
        }

        static int GetOrientationFromExif(string imagePath)
        {
            int rotation = -1;

            try
            {
                var exif = new ExifInterface(Uri.Parse(imagePath).Path);
                var orientation = exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Android.Media.Orientation.Normal);

                // A missing tag defaults to Normal and gives 0. Mirrored or transposed
                // orientations match no case and leave -1.
                switch (orientation)
                {
                    case (int)Android.Media.Orientation.Rotate270:
                        rotation = 270;
                        break;
                    case (int)Android.Media.Orientation.Rotate180:
                        rotation = 180;
                        break;
                    case (int)Android.Media.Orientation.Rotate90:
                        rotation = 90;
                        break;
                    case (int)Android.Media.Orientation.Normal:
                        rotation = 0;
                        break;
                }
            }
            catch (Java.IO.IOException ex)
            {
                Log.Info("Exception", ex.Message);
            }
            catch (Java.Lang.NullPointerException ex)
            {
                Log.Info("Exception", ex.Message);
            }

            return rotation;
        }

        static int GetOrientationFromMediaStore(Context context, string imagePath)
        {
            // The file's own MediaStore row, inserted only on the first call for the file.
            Uri imageUri = GetImageContentUri(context, imagePath);

            if (imageUri == null)
                return -1;

            string[] projection = { MediaStore.Images.ImageColumns.Orientation };
            ICursor cursor = context.ContentResolver.Query(imageUri, projection, null, null, null);
            int rotation = -1;
            // The result is -1 when no URI could be found or made, or when the query returns no
            // row. Otherwise it is the value of the orientation column, and the cursor is closed
            // on every path.
            if (cursor != null && cursor.MoveToFirst())
            {
                rotation = cursor.GetInt(0);
            }
            cursor?.Close();
            return rotation;
        }
        static Uri GetImageContentUri(Context context, string imagePath)
        {
            // Returns null for a null path or for a file that does not exist. Otherwise the path
            // is looked up in the Data column of external images.
            if (imagePath != null && new Java.IO.File(Uri.Parse(imagePath).Path).Exists())
            {
                ICursor cursor = context.ContentResolver.Query(MediaStore.Images.Media.ExternalContentUri, new string[] { BaseColumns.Id },
                    MediaStore.Images.ImageColumns.Data + "=?", new string[] { Uri.Parse(imagePath).Path }, null);
                if (cursor != null && cursor.MoveToFirst())
                {
                    // The content URI is built from the existing row's id, for example
                    // .../images/media/57.
                    Uri existing = Uri.WithAppendedPath(MediaStore.Images.Media.ExternalContentUri, cursor.GetInt(0).ToString());
                    cursor.Close();
                    return existing;
                }
                cursor?.Close();
                ContentValues contentValues = new ContentValues();
                contentValues.Put(MediaStore.Images.ImageColumns.Data, Uri.Parse(imagePath).Path);
                // No row matched, so one is inserted with only the path. Insert's result, which
                // may be null, goes back to the caller.
                return context.ContentResolver.Insert(MediaStore.Images.Media.ExternalContentUri, contentValues);
            }

            return null;
        }

        public static string UnescapeXML(string param)
        {
            // &amp; is replaced last, so an escaped entity like &amp;lt; turns into the text &lt;
            // and not into <. The input must not be null.
            return param.Replace("&lt;", "<")
                .Replace("&gt;", ">")
                .Replace("&quot;", "\"")
                .Replace("&apos;", "\'")
                .Replace("&amp;", "&");
        }

        /// <summary>
        /// Get the app version number
        /// </summary>
        public static string GetAppVersionNumber()
        {
            return AppInfo.VersionString;
        }

        public static string GetPackageName()
        {
            return Application.Context.PackageName;
        }

        public static string GetBrand()
        {
            // Reads the brand string resource through the static MainActivity.context, so that
            // field must be set before the call.
            return MainActivity.context.Resources.GetString(JalnoTec.Droid.Resource.String.brand);
        }

        /// <summary>
        /// To avoid "Waiting for GC_CONCURRENT to free 48KB" when resources are large, LoadBitmapSafety() can be used
        /// </summary>
        /// <param name="resDrId">Resource id of the bitmap</param>
        /// <param name="context">Context</param>
        /// <param name="bmOptions">Optional: If you define some options for Loading Bitmaps</param>
        /// <returns>Bitmap</returns>
        public static Bitmap LoadBitmapSafety(int resDrId, Context context, BitmapFactory.Options bmOptions = null)
        {
            // The first decode uses a sample size of 1, which means full resolution.
            return LoadBitmapSafety(resDrId, 1, context, bmOptions);
        }
        /// <summary>
        /// Helper function to avoid OutOfMemoryError and GC_CONCURRENT in LoadBitmapSafety()
        /// </summary>
        static Bitmap LoadBitmapSafety(int resDrId, int sampleSize, Context context, BitmapFactory.Options bmOptions)
        {
            BitmapFactory.Options opts = bmOptions;
            if (opts == null)
            {
                opts = new BitmapFactory.Options();
                // sampleSize is used only when the caller passed no options; passed options are
                // decoded exactly as given on every try.
                opts.InSampleSize = sampleSize;
            }

            try
            {
                return BitmapFactory.DecodeResource(context.Resources, resDrId, opts);
            }
            catch (Java.Lang.OutOfMemoryError)
            {
                // On OutOfMemoryError the decode is retried with sample sizes 1, 2, 3 and then 4.
                // If size 4 also runs out of memory, null is returned. Any other Java exception
                // gives null at once.
                if (sampleSize == 4)
                    return null;

                return LoadBitmapSafety(resDrId, sampleSize + 1, context, bmOptions);
            }
            catch (Java.Lang.Exception)
            {
                return null;
            }
        }

        public static int[] GradientColors(Context context, string whiteLabelName)
        {
            int gradient_colorStart = 0;

            // The brand name must match a case label exactly, including case. Any other name, null
            // included, falls back to gradient_colorSecondary.
            switch (whiteLabelName)
            {
                case "blooms":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_blooms_start);
                    break;
                case "alliance":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_alliance_start);
                    break;
                case "eltetec":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_eltetec_start);
                    break;
                case "dalrorix":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_dalrorix_start);
                    break;
                case "melvenor":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_melvenor_start);
                    break;
                case "alnonix":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_alnonix_start);
                    break;
                case "evvodex":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_evvodex_start);
                    break;
                case "fendalor":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_fendalor_start);
                    break;
                case "welvavio":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_welvavio_start);
                    break;
                case "quality":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_quality_start);
                    break;
                case "friendly":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_friendly_start);
                    break;
                case "united":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_united_start);
                    break;
                case "calvavo":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_calvavo_start);
                    break;
                case "selralix":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_selralix_start);
                    break;
                case "ixroria":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_ixroria_start);
                    break;
                case "dranevio":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_dranevio_start);
                    break;
                case "callerex":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_callerex_start);
                    break;
                case "wizard":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_wizard_start);
                    break;
                case "welviza":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_welviza_start);
                    break;
                case "zentemex":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_zentemex_start);
                    break;
                case "oblania":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_oblania_start);
                    break;
                case "galremex":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_galremex_start);
                    break;
                case "guardian":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_guardian_start);
                    break;
                case "gallenia":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_gallenia_start);
                    break;
                case "dalrabex":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_dalrabex_start);
                    break;
                case "peak":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_peak_start);
                    break;
                case "solnovex":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_solnovex_start);
                    break;
                case "zentevex":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_zentevex_start);
                    break;
                case "life":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_life_start);
                    break;
                case "solnotra":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_solnotra_start);
                    break;
                case "alive":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_alive_start);
                    break;
                case "selredor":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_selredor_start);
                    break;
                case "star":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_star_start);
                    break;
                case "ixdanor":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_ixdanor_start);
                    break;
                case "zenvino":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_zenvino_start);
                    break;
                case "national":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_national_start);
                    break;
                case "advantage":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_advantage_start);
                    break;
                case "seldeto":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_seldeto_start);
                    break;
                case "vitality":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_vitality_start);
                    break;
                case "quavono":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_quavono_start);
                    break;
                case "zalsanix":
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_zalsanix_start);
                    break;
                default:
                    gradient_colorStart = ContextCompat.GetColor(context, Resource.Color.gradient_colorSecondary);
                    break;
            }

            int gradient_grey = ContextCompat.GetColor(context, Resource.Color.gradient_grey);

            // The five stops are grey, grey and then the brand start color three times. The first
            // 40% of an evenly spaced gradient is therefore grey, and the rest is the brand color.
            int[] gradient_colors = new int[5];
            gradient_colors[0] = gradient_grey; //grey 
            gradient_colors[1] = gradient_grey; //grey
            gradient_colors[2] = gradient_colorStart;
            gradient_colors[3] = gradient_colorStart;
            gradient_colors[4] = gradient_colorStart;

            return gradient_colors;
        }

        public static string GetUserCountry(Context context)
        {
            string country = string.Empty;
            try
            {
                // Starts with the two-letter language code of the current culture, such as "de".
                // This is a language, not a country, and it is kept only when the telephony values
                // below are unusable.
                country = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

                var tm = (TelephonyManager)context.GetSystemService(Context.TelephonyService);
                var simCountry = tm.SimCountryIso;

                // On phones that are not CDMA, the network country is used when it has exactly two
                // letters.
                if (tm.PhoneType != PhoneType.Cdma)
                {
                    var networkCountry = tm.NetworkCountryIso;
                    if (networkCountry != null && networkCountry.Length == 2) // network country ISO
                    {
                        country = networkCountry.ToLower();
                    }
                }
                // A two-letter SIM country is checked last, so it overrides both earlier values.
                // For example, culture "de", network "CH" and SIM "AT" give "at". Any exception
                // keeps whatever value was set before it.
                if (simCountry != null && simCountry.Length == 2) // SIM country ISO
                {
                    country = simCountry.ToLower();
                }
            }
            catch (Exception) { }

            return country.ToLower();
        }

        public static void LikeUsOnFacebook()
        {
            // The brand resource, lowercased, is the key into Global.FacebookIds.
            string whitelabelName = Utilities.GetBrand().ToLower();
            string stateWhiteLabelName = Global.AppStateSettings.whiteLabelName;

            // For the zentevex brand, the white-label name from app state chooses the page.
            if (whitelabelName == "zentevex" && !string.IsNullOrEmpty(stateWhiteLabelName))
            {
                whitelabelName = stateWhiteLabelName;
            }

            string facebookId;

            if (!Global.FacebookIds.TryGetValue(whitelabelName, out facebookId))
            {
                // Throws if "jalnotec" is missing from FacebookIds.
                facebookId = Global.FacebookIds["jalnotec"];
            }

            Intent intent;

            try
            {
                MainActivity.context.PackageManager.GetPackageInfo("com.facebook.katana", 0);
                intent = new Intent(Intent.ActionView, Uri.Parse("fb://page/" + facebookId));
            }
            catch (Java.Lang.Exception e)
            {
                intent = new Intent(Intent.ActionView, Uri.Parse("https://www.facebook.com/" + facebookId));
            }
            if (intent != null)
            {
                // Both branches assign an intent, so the activity is always started through
                // MainActivity.context.
                MainActivity.context.StartActivity(intent);
            }
        }
    }

    /// <summary>
    /// Static DOM helpers. The document-wide lookups search a flattened, depth-first list of
    /// elements, while the node-based lookups look only at direct children. Name matches ignore
    /// case.
    /// </summary>
    public class XMLUtils
    {
        public static string UTF_8_FORMAT = "UTF8";
        /// <summary>
        /// These match the W3C DOM node type codes ELEMENT_NODE and TEXT_NODE.
        /// </summary>
        private const short ElementNodeType = 1;
        private const short TextNodeType = 3;
        private XMLUtils() { } /*  block outside usage. Use only static functions */


        /// <summary>
        /// Searches the flattened list in document order. With onlyFirst it returns a single-item
        /// list as soon as the first case-insensitive match is found, and without onlyFirst it
        /// returns every match. No match gives an empty list.
        /// </summary>
        public static List<INode> CollectNodes(IDocument document, String nodeNameToCollect, bool onlyFirst)
        {
            List<INode> nodeList = new List<INode>();
            List<INode> uncheckedNodes = GetChildNodesInHierarchy(document);
            for (int i = 0, length = uncheckedNodes.Count(); i < length; i++)
            {
                INode child = uncheckedNodes.ElementAt(i);
                if (child.NodeName.Equals(nodeNameToCollect, StringComparison.OrdinalIgnoreCase))
                {
                    nodeList.Add(child);
                    if (onlyFirst)
                    {
                        return nodeList;
                    }
                }
            }
            return nodeList;

        }

        /// <summary>
        /// Get the list of all nodes that may have child nodes, the document itself and all its 1st level child nodes.
        /// (typically those having values and the attributes)
        /// </summary>
        public static List<INode> GetChildNodesInHierarchy(IDocument doc)
        {
            // For <a><b><c/></b><d/></a> the list is [a, b, c, d]. The root comes in only as
            // doc.FirstChild, and CollectChildren adds its descendants in pre-order. If a comment
            // or processing instruction comes before the root, that node takes the first slot and
            // the root itself is left out.
            List<INode> children = new List<INode>();

            if (doc != null)
            {
                children.Add(doc.FirstChild); //1st child: it contains the hierarchy node links list
                for (int i = 0, lengthI = doc?.ChildNodes == null ? 0 : doc.ChildNodes.Length; i < lengthI; i++)
                {
                    INode child = doc.ChildNodes.Item(i);
                    if (child.NodeType == ElementNodeType)
                    {
                        CollectChildren(child, children);
                    }

                }

            }

            return children;
        }

        public static void CollectChildren(INode node, List<INode> children)
        {
            // Recurses into every child, including text nodes, which have no children, but adds
            // only element nodes. Elements are therefore listed parent before child, in document
            // order.
            for (int i = 0, lengthI = node.ChildNodes == null ? 0 : node.ChildNodes.Length; i < lengthI; i++)
            {
                INode child = node.ChildNodes.Item(i);

                if (child.NodeType == ElementNodeType)
                {
                    children.Add(child);
                }

                CollectChildren(child, children);
            }
        }

        /// <summary>
        /// Get the list of all child nodes of the given parent node that have the same given name
        /// </summary>
        public static List<INode> CollectNodes(INode parentNode, String nodeNameToCollect)
        {
            List<INode> nodeList = new List<INode>();
            // Looks only one level down. Text children are named "#text", so they match only when
            // that name is searched for.
            for (int i = 0, length = parentNode.ChildNodes == null ? 0 : parentNode.ChildNodes.Length; i < length; i++)
            {
                INode child = parentNode.ChildNodes.Item(i);
                if (child.NodeName.Equals(nodeNameToCollect, StringComparison.OrdinalIgnoreCase))
                {
                    nodeList.Add(child);
                }
            }

            return nodeList;

        }

        public static String GetNodeValue(INode parentNode, String nodeNameToFind)
        {
            // Takes the first direct child with the name and returns its value, or "" when there
            // is no such child.
            List<INode> nodeList = CollectNodes(parentNode, nodeNameToFind);
            if (nodeList.Count > 0)
            {
                INode node = nodeList.ElementAt(0);
                return GetNodeValue(node);
            }
            return "";
        }

        /// <summary>
        /// Will return the first node value amongst all that have the given node name [3rd segments if doc is used as the 1st segment: XX > YY > ZZ]
        /// </summary>
        public static String GetNodeValue(IDocument document, String nodeNameToFind)
        {
            // Unlike the node variant, this finds the first match at any depth in document order.
            List<INode> nodeList = CollectNodes(document, nodeNameToFind, true);
            if (nodeList.Count > 0)
            {
                INode node = nodeList.ElementAt(0);
                return GetNodeValue(node);
            }
            return "";
        }

        public static String GetNodeValue(INode node)
        {
            // Normalize merges neighbouring text nodes in the live document, so the first text
            // child holds the whole text. This also changes the document that was passed in.
            node.Normalize();

            String returnValue = node.NodeValue;
            // Attributes and text nodes carry their own value and return it here. Elements have a
            // null NodeValue and fall through to their children.
            if (returnValue != null)
            {
                return returnValue;
            }
            INodeList childNodes = node.ChildNodes;

            for (int i = 0, length_i = childNodes?.Length ?? 0; i < length_i; i++)
            {
                INode child = childNodes.Item(i);
                // Only plain text children count. For example, <id>42</id> gives "42", but an
                // element whose content is a CDATA section (node type 4) gives "".
                if (child.NodeType == TextNodeType)
                {
                    return child.NodeValue;
                }
            }
            return "";
        }

        public static INode GetAttribute(INode node, String attributeName)
        {
            // The node must be an element, because other DOM node types have no attribute map. The
            // first attribute whose name matches case-insensitively is returned, and null is
            // returned if none matches.
            INamedNodeMap attributesMap = node.Attributes;

            for (int i = 0; i < attributesMap.Length; i++)
            {
                INode attribute = attributesMap.Item(i);
                if (attribute.NodeName.Equals(attributeName, StringComparison.OrdinalIgnoreCase))
                {
                    return attribute;
                }
            }
            return null;

        }


    }
}
