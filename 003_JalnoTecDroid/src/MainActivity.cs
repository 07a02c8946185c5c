/*
 * Runs the Android host activity for a web-based front end and acts as the native bridge between
 * that page and the device. OnCreate builds the helper services and the layout. InitAppSetting
 * then points the page either at the remote host or at a local HTTP listener that serves a
 * downloaded package. CustomAction receives action strings from the page and hands them to device
 * features. Replies go back as window.postMessage scripts: PostActionToWebView answers a request
 * only while its name has a pending id, and PostNotificationToWebView pushes unsolicited events,
 * holding them in StateSettings.QueueNotification until the page reports it is ready. Global flags
 * such as APP_IS_READY, APP_NOTIFICATION_READY and IsConnectedInternet link layout, network
 * changes, permission callbacks, camera results and lifecycle events.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Hardware.Fingerprints;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using Firebase.Messaging;
using Xamarin.Google.Android.Play.Core.Review;
using Java.IO;
using ZXing.Mobile;
using JalnoTec.Core.Constants;
using JalnoTec.Core.Models;
using JalnoTec.Core.Services;
using JalnoTec.Core.Settings;
using JalnoTec.Core.Supports;
using JalnoTec.Core.Utils;
using JalnoTec.Droid.Controls;
using JalnoTec.Droid.Listeners;
using JalnoTec.Droid.Services;
using JalnoTec.Droid.Settings;
using JalnoTec.Droid.Utils;
using JalnoTec.Droid.Views;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AlertDialog = Android.App.AlertDialog;
using Task = Android.Gms.Tasks.Task;
using XamarinTask = Xamarin.Google.Android.Play.Core.Tasks.Task;

namespace JalnoTec.Droid
{
    /// <summary>
    /// Launcher activity. It implements two different OnComplete callbacks: the Gms task overload
    /// receives the Firebase push token, and the Play Core task overload drives the in-app review
    /// flow. Both are registered by passing this as the listener, so each request type comes back
    /// to its matching overload.
    /// </summary>
    [Activity(Name = "main.MainActivity", MainLauncher = true)]
    public class MainActivity : AppCompatActivity, ActivityCompat.IOnRequestPermissionsResultCallback, Android.Gms.Tasks.IOnCompleteListener, Xamarin.Google.Android.Play.Core.Tasks.IOnCompleteListener
    {
        /// <summary>
        /// Holds the last dialog opened by the TakeScriptPhoto error path so other code can reach
        /// it after it is shown.
        /// </summary>
        public AlertDialog genericAlertDialog { get; set; }
        public FrameLayout flSplashScreenFinalFrame { get; set; }
        public RelativeLayout flMain { get; set; }
        /// <summary>
        /// Static and set to this in OnCreate, so it always refers to the most recently created
        /// instance. Dialogs, toasts and static helpers elsewhere in the class use it instead of a
        /// local reference.
        /// </summary>
        public static Context context { get; set; }
        public LinearLayout horizontalContainer { get; set; }
        public FrameLayout GlobalWrapperLayout { get; set; }
        /// <summary>
        /// Filled by ActivateCareGiverMode with the non-empty names it receives. It is set back to
        /// null, together with carerModeActive, on LogOut, on RedirectToLoginScreen and when the
        /// caregiver list is empty.
        /// </summary>
        public List<string> caregivers { get; set; }
        public CustomWebView WrapperWebView { get; set; }
        public Action actionRemoveSplash { get; set; }
        public Action actionWaitForWebView { get; set; }
        /// <summary>
        /// Kept in step with caregivers: true only while that list was built from at least one
        /// non-empty entry.
        /// </summary>
        public bool carerModeActive { get; set; }
        public AuthService authService { get; set; }
        public BarcodeService barcodeService { get; set; }
        public BatteryOptimizationService batteryOptimizationService { get; set; }
        public PharmacyService pharmacyService { get; set; }
        public BiometricService biometricService { get; set; }
        public SplashScreenView splashScreenView { get; set; }
        public WebViewScreen webViewScreen { get; set; }
        public LayoutScreen layoutScreen { get; set; }
        public CatalogueView catalogueView { get; set; }
        /// <summary>
        /// Forces a font scale of 1.1 on the configuration before the base context is attached, so
        /// every resource lookup and layout in this activity sees that scale whatever the system
        /// font setting is. The change has to happen here, because later configuration edits would
        /// not affect the context the activity was built on.
        /// </summary>
        protected override void AttachBaseContext(Context context)
        {
            var overriddenConfiguration = context.Resources.Configuration;
            overriddenConfiguration.FontScale = 1.1f;
            
            base.AttachBaseContext(context.CreateConfigurationContext(overriddenConfiguration));
        }
        /// <summary>
        /// The context must be an Activity, because the cast throws InvalidCastException otherwise.
        /// Native mode pans the window to keep the focused field visible and starts with the
        /// keyboard hidden. Web mode resizes the window, so the web view shrinks above the
        /// keyboard. OnCreate selects the web mode.
        /// </summary>
        public void SetKeyboardType(Android.Content.Context context, bool isNative)
        {
            Android.App.Activity activity = (Android.App.Activity)context;
            
            if (isNative)
            {
                activity.Window.SetSoftInputMode(SoftInput.AdjustPan | SoftInput.StateHidden);
            }
            else
            {
                activity.Window.SetSoftInputMode(SoftInput.AdjustResize);
            }
        }
        /// <summary>
        /// The order of steps matters. The Android flag, the logger and the static context are set
        /// before any service constructor can use them, the services are built before
        /// InitGlobalLayout calls into layoutScreen, splashScreenView and webViewScreen, and the
        /// incoming intent is handled last, once the web view exists.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            JalnoTec.Core.Settings.StateSettings.IsAndroidApp = true;
            debugLog = new DebuggerLog();
            JalnoTec.Core.Constants.Constants.BUILD_CONFIGURATION = System.Diagnostics.Debugger.IsAttached ? "Debug" : "Release";
            context = this;
            base.OnCreate(savedInstanceState);
            IsMainFlow = true;

            // The barcode library needs the Application instance before BarcodeService can start a
            // scan.
            MobileBarcodeScanner.Initialize(Application);

            // If the region loader leaves REGION_NAME empty, the value saved under the "region"
            // preference is used and pushed back through SetSelectedRegion. An empty preference
            // leaves the region unset.
            Core.Supports.Region.GetSelectedRegion();
            if (string.IsNullOrEmpty(StateSettings.REGION_NAME))
            {
                StateSettings.REGION_NAME = Settings.Preferences.GetInstance(this).LoadStringPreference("region");
                if (!string.IsNullOrEmpty(StateSettings.REGION_NAME))
                {
                    Core.Supports.Region.SetSelectedRegion(StateSettings.REGION_NAME);
                }
            }

            // Each service receives this activity and reaches back into its public properties,
            // such as flMain and WrapperWebView. For that reason they are all created before any
            // layout work starts.
            splashScreenView = new SplashScreenView(this);
            webViewScreen = new WebViewScreen(this);
            messageService = new MessageService(this);
            barcodeService = new BarcodeService(this);
            biometricService = new BiometricService(this);
            authService = new AuthService(this);
            batteryOptimizationService = new BatteryOptimizationService(this);
            pharmacyService = new PharmacyService(this);
            layoutScreen = new LayoutScreen(this);
            catalogueView = new CatalogueView(this);

            SetKeyboardType(this, false);

            // The handler is stored in configStatusHandler so OnDestroy can detach it from the
            // static event. A status that parses to false shows a blocking update dialog. A null
            // status shows a blocking connection dialog. Any other status, including "true" or a
            // value that does not parse, is ignored.
            OfflinePackage.GetConfigStatusEvent += configStatusHandler = delegate (object status, string message)
            {
                string appName = this.Resources.GetString(Resource.String.alertstrAppName);
                if (status != null)
                {
                    bool isSupported;
                    if (bool.TryParse(status.ToString(), out isSupported) && !isSupported)
                    {
                        // The server message is used when present. Otherwise a default text built
                        // from the app name resource is shown.
                        string messageToDisplay = message ?? "This version of " + appName + " is no-longer supported. Please update " + appName + " in Google Play to continue.";
                        new AlertDialog.Builder(context).SetTitle("Update Required").SetMessage(messageToDisplay).SetNegativeButton("Continue to Google Play", delegate (object dialog, DialogClickEventArgs which)
                        {
                            // Opens the store listing for this package. FinishAffinity runs only
                            // if StartActivity succeeds; when no market app exists, a toast is
                            // shown instead and the activity stays open.
                            Android.Net.Uri uri = Android.Net.Uri.Parse("market://details?id=" + this.PackageName);
                            Intent goToMarket = new Intent(Intent.ActionView, uri);
                            try
                            {
                                this.StartActivity(goToMarket);
                                this.FinishAffinity();
                            }
                            catch (ActivityNotFoundException ex)
                            {
                                Toast.MakeText(context, "Couldn't launch the market", ToastLength.Long).Show();
                            }
                        })
                            .SetOnKeyListener(new DialogOnKeyListener(this))
                            .SetCancelable(false)
                            .Show();
                        return;
                    }
                }
                else
                {
                    // A null status is treated as a failed connection. The only choice offered is
                    // to close every activity in the task.
                    new AlertDialog.Builder(context).SetTitle("Could not connect.").SetMessage("Unable to establish a connection to " + appName + ".")
                        .SetNegativeButton("Exit", delegate (object o, DialogClickEventArgs e)
                        {
                            this.FinishAffinity();
                        })
                        .SetOnKeyListener(new DialogOnKeyListener(this))
                        .SetCancelable(false)
                        .Show();
                }
            };

            // Records the largest heap size in bytes that the runtime will try to use, for code
            // elsewhere that sizes work against memory.
            JalnoTec.Core.Constants.Constants.MAX_MEMORY = Java.Lang.Runtime.GetRuntime().MaxMemory();

            // Saves the current app version under "AppVersion" in application-wide preferences on
            // every launch.
            Settings.Preferences.GetInstance(this.ApplicationContext).SaveIntPreference("AppVersion", Utilities.GetVersion(context));
            MedLogger.I("onCreate", "Screen size:" + Utilities.GetScreenInches(context).ToString());

            debugLog.DebugLog("Start to initial layout", false);
            // A new StateSettings resets per-run flags such as APP_IS_READY,
            // USER_INTERACTION_ENABLED and alarm state each time the activity is created.
            Core.Constants.Global.AppStateSettings = new StateSettings();
            Timezone.ClearInstance();

            CookieManagerServices.CreateCookieManager(this);
            // The white label name is restored from preferences before the layout is built, so the
            // first appearance pass already uses the saved skin.
            Core.Constants.Global.AppStateSettings.whiteLabelName = Preferences.GetInstance(this).LoadStringPreference("whiteLabelName");
            catalogueView.DeleteCatalogue();

            keyguardManager = (KeyguardManager)this.GetSystemService("keyguard");
            // Passing false runs the full first-time build: base layout, web view creation and
            // splash frame.
            InitGlobalLayout(false);

            MedLogger.I("onCreate Configuration", "Config: " + this.Resources.Configuration.ToString());

            // The receiver is registered on the application context for connectivity broadcasts
            // and kept in a field, so OnDestroy can unregister the same instance from the same
            // context.
            NetworkStatusBroadcastReceiver receiver = new NetworkStatusBroadcastReceiver();
            receiver.ConnectionStatusChanged += OnNetworkStatusChanged;
            Android.App.Application.Context.RegisterReceiver(receiver, new IntentFilter(Android.Net.ConnectivityManager.ConnectivityAction));
            networkStatusReceiver = receiver;

            // Retrieve payload from the invoking Intent.
            this.HandleReceiveNotification(Intent);
        }

        /// <summary>
        /// Builds or rebuilds the screen. Clearing APP_IS_READY means the next WebViewReady action
        /// runs the white label, layout and splash removal steps again. With isReLoad set, the
        /// existing web view and base layout are reused and only the connection flag, appearance,
        /// splash frame and region check are refreshed.
        /// </summary>
        public void InitGlobalLayout(bool isReLoad = false)
        {
            Core.Constants.Global.AppStateSettings.APP_IS_READY = false;
            if (!isReLoad)
            {
                // Seeds lastOfflineStatus on the first build only, for example true when launched
                // without a network. OnNetworkStatusChanged relies on that value to detect a later
                // reconnection.
                lastOfflineStatus = !IsOnline();
                layoutScreen.InitializeLayout();
            }

            // On devices whose screen size is not supported, no web view is created and only the
            // explanatory text is shown.
            if (IS_SCREEN_SIZE_SUPPORTED)
            {
                JalnoTec.Core.Settings.StateSettings.IsConnectedInternet = IsOnline();
                layoutScreen.InitializeWhiteLabelAppearance();
                splashScreenView.InitializeSplashScreenFinalFrame();

                if (!isReLoad)
                {
                    // The web view is created and attached once. The splash final frame is then
                    // raised above it, so the page loads hidden until WebViewReady removes the
                    // splash. The null-conditional covers a missing splash frame.
                    webViewScreen.InitializeWebView();
                    flMain.AddView(WrapperWebView);
                    flSplashScreenFinalFrame?.BringToFront();
                    flMain.Invalidate();
                }

                // Runs on both first build and reload, after the web view exists.
                splashScreenView.CheckRegion();
            }
            else
            {
                // Fallback layout: centred bold black text on a grey background that tells the
                // user the screen is too small.
                LinearLayout.LayoutParams deviceScreenInfo = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                deviceScreenInfo.Gravity = GravityFlags.Center;

                TextView textView = new TextView(this)
                {
                    Text = string.Format("You need a device with a larger screen (minimum 320 pixels width) to run {0}.", Resources.GetString(Resource.String.alertstrAppName))
                };

                textView.SetTextColor(Color.Black);
                textView.Typeface = Typeface.DefaultBold;
                textView.TextSize = 18.0f;

                flMain.SetBackgroundColor(Color.Gray);
                flMain.AddView(textView);
            }

            // Fix issue in Android 4.4.2 with white space
            if (Build.VERSION.SdkInt == BuildVersionCodes.Kitkat)
            {
                // http://developer.android.com/guide/topics/graphics/hardware-accel.html
                ((ViewGroup)this.FindViewById(Resource.Id.flMain)).SetLayerType(LayerType.Software, null);
            }
        }

        /// <summary>
        /// Chooses where the page is loaded from and then loads it. Online, the remote base host is
        /// used and version and notification permission checks run. Offline, a downloaded package
        /// is served through a local HTTP listener, or, if none exists, an exit dialog is shown and
        /// nothing is loaded.
        /// </summary>
        public void InitAppSetting()
        {
            OfflinePackage instancePackage = new OfflinePackage();
            if (StateSettings.IsConnectedInternet)
            {
                StateSettings.onlineWork = true;

                // Sends the lower-cased brand, the app version number and the platform name for
                // the version check. The reaction to an unsupported version is the
                // GetConfigStatusEvent handler attached in OnCreate.
                instancePackage.CheckVersion(new Tuple<string, string, string>(Utilities.GetBrand().ToLower(), Utilities.GetAppVersionNumber(), "Android"));

                // A launch from a notification clears all shown notifications, except when the
                // target tab is SLEEPDIARY, whose notifications are left in place.
                if (this.Intent.GetStringExtra("set_tab") != null && !this.Intent.GetStringExtra("set_tab").Equals("SLEEPDIARY", StringComparison.OrdinalIgnoreCase))
                {
                    NotificationManager nMgr = (NotificationManager)this.GetSystemService(Context.NotificationService);
                    nMgr.CancelAll();
                }

                // PushMessage.GenerateFromPayload turns the "payload" extra into a message. When
                // it yields one, the final splash frame is added right away. When it yields none,
                // the first launch is recorded instead.
                PushMessage message = PushMessage.GenerateFromPayload(this.Intent.GetStringExtra("payload"));
                if (message != null)
                {
                    SplashVideoListener.AddFinalFrameOfSplashScreenVideo(this);
                }
                else
                {
                    // Set value of HasPerformedFirstLaunch if backgrounded with push notification in background state
                    Preferences.GetInstance(this).SaveBooleanPreference("HasPerformedFirstLaunch", true);
                }

                // RELEASE_HOST_ADDRESS is the origin used in every window.postMessage call, so it
                // has to match the source the page is loaded from: the remote base here, the local
                // listener address in the offline branch.
                AppConfiguration.RELEASE_HOST_ADDRESS = AppConfiguration.RELEASE_HOST_BASE_ADDRESS;

                // On API 33 and above, notification posting needs a runtime grant. The preference
                // flag is saved before the request, so the prompt appears at most once per install
                // even if the user dismisses it.
                if ((int)Build.VERSION.SdkInt >= 33)
                {
                    if ((Preferences.GetInstance(this).LoadBooleanPreference("HasAskedPostNotificationPermission") == false) && 
                        ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.PostNotifications) != Permission.Granted)
                    {
                        Preferences.GetInstance(this).SaveBooleanPreference("HasAskedPostNotificationPermission", true);
                        ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.PostNotifications }, POST_NOTIFICATION_REQUEST_CODE);
                    }
                }
            }
            else
            {
                // Offline with no downloaded package, the app cannot show anything. The dialog's
                // only button finishes the activity, and the early return skips LoadWebsite.
                if (!instancePackage.IsPackageDownloaded())
                {
                    new AlertDialog.Builder(context).SetTitle("Could not connect.").SetMessage("Unable to establish a connection to " + this.Resources.GetString(Resource.String.alertstrAppName) + ".")
                        .SetNegativeButton("Exit", delegate (object o, DialogClickEventArgs e)
                        {
                            this.Finish();
                        })
                        .SetOnKeyListener(new DialogOnKeyListener(this))
                        .SetCancelable(false)
                        .Show();
                    return;
                }

                // IsRunOfflineMode stops a second listener start when InitAppSetting runs again in
                // the same process.
                if (!StateSettings.IsRunOfflineMode)
                {
                    HttpListenerRxService.StartService();
                    StateSettings.IsRunOfflineMode = true;
                }

                // The page is then loaded from the local listener's own address.
                AppConfiguration.RELEASE_HOST_ADDRESS = HttpListenerRxService.GetIpAddress().AbsoluteUri;
            }

            // Load website
            webViewScreen.LoadWebsite();
        }

        /// <summary>
        /// The result goes to the ZXing handler first, so the scanner's own permission requests can
        /// complete, and then to the base class. Three request families are handled here: location,
        /// camera, and storage or media. Whatever the code, any script deferred by ToggleGPS runs
        /// at the end.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            ZXing.Net.Mobile.Android.PermissionsHandler.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            // The status starts as rejected-globally and is cleared to empty on the first granted
            // fine or coarse location entry, which also refreshes the location status. If neither
            // was granted, the page gets an empty GetGpsLocation reply, and only when such a
            // request is pending.
            if (requestCode == LocationServices.MYLOCATION_REQUEST_CODE)
            {
                Core.Constants.Global.AppStateSettings.MyLocationStatus = LocationServices.LOCATIONSTATUS_REJECTEDGLOBALLY;

                for (int i = 0; i < permissions.Length; i++)
                {
                    if (permissions[i].Equals(Android.Manifest.Permission.AccessFineLocation, StringComparison.OrdinalIgnoreCase) ||
                        permissions[i].Equals(Android.Manifest.Permission.AccessCoarseLocation, StringComparison.OrdinalIgnoreCase))
                    {
                        if (grantResults[i] == Android.Content.PM.Permission.Granted)
                        {
                            Core.Constants.Global.AppStateSettings.MyLocationStatus = "";

                            LocationServices.UpdateLocationStatus(this);
                            break;
                        }
                    }
                }

                if (Core.Constants.Global.AppStateSettings.MyLocationStatus == LocationServices.LOCATIONSTATUS_REJECTEDGLOBALLY)
                {
                    PostActionToWebView("GetGpsLocation", new { }, null);
                }
            }
            else if (requestCode == LocationServices.MYCAMERA_REQUEST_CODE)
            {
                // A camera grant is not enough by itself: the storage or media permission is
                // requested next, and that callback launches the saved cameraIntent. Request code
                // 124 sends the result to the web file chooser callback.
                // ACTIVITY_RESULT_TAKE_PHOTO sends it through the script photo pipeline in
                // OnActivityResult.
                for (int i = 0; i < permissions.Length; i++)
                {
                    if (permissions[i].Equals(Android.Manifest.Permission.Camera, StringComparison.OrdinalIgnoreCase))
                    {
                        if (grantResults[i] == Android.Content.PM.Permission.Granted)
                        {
                            if ((int)Build.VERSION.SdkInt >= 33 && ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.ReadMediaImages) != Android.Content.PM.Permission.Granted)
                            {
                                ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.ReadMediaImages }, READ_MEDIA_IMAGES_REQUEST_CODE);
                            }
                            else if ((int)Build.VERSION.SdkInt < 33 && ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.WriteExternalStorage) != Android.Content.PM.Permission.Granted)
                            {
                                ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteExternalStorage }, LocationServices.MYWRITER_REQUEST_CODE);
                            }
                            else if (this.FileUploadCallback != null)
                            {
                                this.StartActivityForResult(cameraIntent, 124);
                            }
                            else
                            {
                                this.StartActivityForResult(cameraIntent, Core.Constants.Global.ACTIVITY_RESULT_TAKE_PHOTO);
                            }
                        }
                        else
                        {
                            // On denial the web file chooser callback must still receive a value,
                            // and null means cancelled, after which the callback is dropped. For a
                            // script photo, pending photo entries are discarded and an empty
                            // TakeScriptPhoto reply is sent.
                            if (this.FileUploadCallback != null)
                            {
                                this.FileUploadCallback.OnReceiveValue(null);
                                this.FileUploadCallback = null;
                            }
                            else
                            {
                                // Clear is followed at once by break, because continuing to
                                // enumerate a dictionary after changing it would throw
                                // InvalidOperationException.
                                foreach (var key in photoMap.Keys)
                                {
                                    var photoData = photoMap[key];
                                    if (!photoData.isDone)
                                    {
                                        photoMap.Clear();
                                        break;
                                    }
                                }

                                PostActionToWebView("TakeScriptPhoto", string.Empty, null);
                            }

                            // Resetting cameraIntent and mIsCameraOpen allows the next
                            // TakeScriptPhoto action to start a fresh capture.
                            debugLog.Error("picture", "exception", new Java.IO.IOException("User denied permission to access camera"));
                            cameraIntent = null;
                            mIsCameraOpen = false;
                            Toast.MakeText(this.ApplicationContext, "User denied permission to access camera", ToastLength.Short).Show();
                        }
                        break;
                    }
                }
            }
            else if (requestCode == LocationServices.MYWRITER_REQUEST_CODE || requestCode == READ_MEDIA_IMAGES_REQUEST_CODE)
            {
                // Handles both the pre-33 write-storage request and the API 33+ media-images
                // request. A grant launches the capture saved in cameraIntent, and a denial
                // unwinds the same way as a camera denial.
                for (int i = 0; i < permissions.Length; i++)
                {
                    if (permissions[i].Equals(Android.Manifest.Permission.WriteExternalStorage, StringComparison.OrdinalIgnoreCase) || permissions[i].Equals(Android.Manifest.Permission.ReadMediaImages, StringComparison.OrdinalIgnoreCase))
                    {
                        if (grantResults[i] == Android.Content.PM.Permission.Granted)
                        {
                            if (this.FileUploadCallback != null)
                            {
                                this.StartActivityForResult(cameraIntent, 124);
                            }
                            else
                            {
                                this.StartActivityForResult(cameraIntent, Core.Constants.Global.ACTIVITY_RESULT_TAKE_PHOTO);
                            }
                        }
                        else
                        {
                            if (this.FileUploadCallback != null)
                            {
                                this.FileUploadCallback.OnReceiveValue(null);
                                this.FileUploadCallback = null;
                            }
                            else
                            {
                                foreach (var key in photoMap.Keys)
                                {
                                    var photoData = photoMap[key];
                                    if (!photoData.isDone)
                                    {
                                        photoMap.Clear();
                                        break;
                                    }
                                }

                                PostActionToWebView("TakeScriptPhoto", string.Empty, null);
                            }

                            debugLog.Error("picture", "exception", new Java.IO.IOException("User denied permission to access storage"));
                            cameraIntent = null;
                            mIsCameraOpen = false;
                            Toast.MakeText(this.ApplicationContext, "User denied permission to access storage", ToastLength.Short).Show();
                        }
                        break;
                    }
                }
            }
            
            // Runs for every request code, so a location script stored by ToggleGPS executes once
            // a permission answer arrives.
            RunScriptAfterCheckPermission();
        }

        /// <summary>
        /// An action has the form name, id and data joined by six pipe characters. For example
        /// "ToggleGPS||||||7||||||1" gives name ToggleGPS, id "7" and data "1"; missing parts
        /// become empty strings. The id is stored under the name, so PostActionToWebView can tag
        /// the reply. The name is then matched case-insensitively against a chain of checks. Most
        /// branches return. LogOut, SaveCacheLocal, SaveMemberActivationCodeToDevice,
        /// RedirectToLoginScreen and PromptRateAppDialog do not, but the later names cannot match
        /// again.
        /// </summary>
        public void CustomAction(string action)
        {
            if ((action != null) && !action.Equals(""))
            {
                // Only the action name is logged, not the id or data part.
                debugLog.Info("CustomAction", Regex.Split(action, "\\|\\|\\|\\|\\|\\|")[0]);

                string[] args = Regex.Split(action, "\\|\\|\\|\\|\\|\\|");
                if (args.Length != 0)
                {
                    string actionName = args[0];
                    string actionId = "";
                    string jsonString = "";

                    if (args.Length > 1)
                    {
                        actionId = args[1];
                    }
                    if (args.Length > 2)
                    {
                        jsonString = args[2];
                    }

                    // The map is keyed by action name, so a second request of the same name before
                    // the reply replaces the earlier id, and only the newest requester gets an
                    // answer.
                    if (pendingActionIds == null)
                    {
                        pendingActionIds = new Dictionary<string, string>();
                    }
                    pendingActionIds.AddOrUpdate(actionName, actionId);
                    
                    // Migrates credentials kept by an older install. The remembered member id and
                    // the decrypted password are read. Only when both are empty is an empty reply
                    // sent at once. Otherwise the decrypt service is called, blocking this thread
                    // on Result, and the returned user id and key go to the page.
                    if (actionName.Equals("LoginUsingLegacyCredential", StringComparison.OrdinalIgnoreCase))
                    {
                        string memberId = Preferences.GetInstance(this.ApplicationContext).LoadStringPreference("rememberUser");
                        string memberPassword = Preferences.GetInstance(this.ApplicationContext).LoadStringPreferenceWithDecryption("MemberPassword");

                        if (string.IsNullOrEmpty(memberId) && string.IsNullOrEmpty(memberPassword))
                        {
                            PostActionToWebView("LoginUsingLegacyCredential", new { }, null);
                        }
                        else
                        {
                            // Setting this makes the next WebViewReady run the battery
                            // optimization check once.
                            isUpgradedFromVersion5 = true;
                            RestService instanceRestService = new RestService();
                            HttpResponseMessage response = instanceRestService.DecryptLegacyCredentialAsync(new { member_no = memberId, commonword = memberPassword }).Result;
                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                string responseContent = response.Content.ReadAsStringAsync().Result;
                                // The response body is deserialized as CredentialResponseModel and
                                // its Data supplies UserId and Key for the reply.
                                var result = JsonConvert.DeserializeObject<CredentialResponseModel>(responseContent).Data;
                                PostActionToWebView("LoginUsingLegacyCredential", new { user_id = result.UserId, key = result.Key }, null);
                            }
                            else
                            {
                                PostActionToWebView("LoginUsingLegacyCredential", new { }, null);
                            }

                            // Both old preferences are deleted whatever the service returned, so
                            // the migration runs only once. Existing medication reminders are then
                            // carried over and re-registered.
                            Preferences.GetInstance(this.ApplicationContext).DeleteStringPreference("rememberUser");
                            Preferences.GetInstance(this.ApplicationContext).DeleteStringPreference("MemberPassword");

                            // Delete old settings version 5
                            TakeMyMeds.AddIdToTakeMyMedOfLegacyVersion5(this);
                            TakeMyMeds.TakeMyMeds_UpdateAllNotifications(this);
                        }

                        return;
                    }

                    // Prefix matching sends every action whose name begins with BiometricUnlock or
                    // PinUnlock, with any suffix, to the biometric service together with its data.
                    if (actionName.StartsWith("BiometricUnlock", StringComparison.OrdinalIgnoreCase) || actionName.StartsWith("PinUnlock", StringComparison.OrdinalIgnoreCase))
                    {
                        biometricService.HandleBiometricAction(actionName, jsonString);
                        return;
                    }

                    // DisableScroll has no matching enable action in this dispatcher.
                    if (actionName.Equals("DisableScroll", StringComparison.OrdinalIgnoreCase))
                    {
                        WrapperWebView.DisableUserScroll();
                        return;
                    }

                    // USER_INTERACTION_ENABLED also gates DispatchTouchEvent, so while it is false
                    // no touch reaches any view in this activity, not only the web view.
                    if (actionName.Equals("DisableTouch", StringComparison.OrdinalIgnoreCase))
                    {
                        Core.Constants.Global.AppStateSettings.USER_INTERACTION_ENABLED = false;
                        WrapperWebView.DisableUserInteraction();
                        return;
                    }

                    if (actionName.Equals("EnableTouch", StringComparison.OrdinalIgnoreCase))
                    {
                        Core.Constants.Global.AppStateSettings.USER_INTERACTION_ENABLED = true;
                        WrapperWebView.EnableUserInteraction();
                        return;
                    }

                    // Strips a single leading slash, so "/home" is stored as "home".
                    // CURRENT_SCREEN drives Back key handling and the reload decision in
                    // OnRestart.
                    if (actionName.Equals("UpdateScreen", StringComparison.OrdinalIgnoreCase))
                    {
                        if (jsonString.StartsWith("/"))
                        {
                            jsonString = jsonString.Substring(1);
                        }
                        Core.Constants.Global.CURRENT_SCREEN = jsonString;
                        return;
                    }

                    if (actionName.Equals("ForceCloseVideoPlayer", StringComparison.OrdinalIgnoreCase))
                    {
                        layoutScreen.ForceCloseVideoPlayer();
                        return;
                    }

                    if (actionName.Equals("PlayVideo", StringComparison.OrdinalIgnoreCase))
                    {
                        layoutScreen.StartVideoPlayer(jsonString);
                        return;
                    }

                    // Opens the tour video in an external player. On a successful return,
                    // OnActivityResult locks the activity to portrait.
                    if (actionName.Equals("PlayTakeTheTourVideo", StringComparison.OrdinalIgnoreCase))
                    {
                        Intent videoIntent = new Intent();
                        videoIntent.SetAction(Intent.ActionView);
                        videoIntent.SetDataAndType(Android.Net.Uri.Parse(Core.Constants.Global.URL_TAKE_THE_TOUR), "video/*");
                        videoIntent.AddFlags(ActivityFlags.SingleTop | ActivityFlags.NewTask);
                        this.StartActivityForResult(videoIntent, Core.Constants.Global.ACTIVITY_RESULT_CODE_TOUR);
                        return;
                    }

                    // Same flow as the tour video with a fixed video address, sharing the tour
                    // result code and its portrait handling.
                    if (actionName.Equals("PlayTipsTricksVideo", StringComparison.OrdinalIgnoreCase))
                    {
                        Intent videoIntent = new Intent();
                        videoIntent.SetAction(Intent.ActionView);
                        videoIntent.SetDataAndType(Android.Net.Uri.Parse("https://videos.example/video/tips-tricks.mp4"), "video/*");
                        videoIntent.AddFlags(ActivityFlags.SingleTop | ActivityFlags.NewTask);
                        this.StartActivityForResult(videoIntent, Core.Constants.Global.ACTIVITY_RESULT_CODE_TOUR);
                        return;
                    }

                    // The page signals that it has loaded. The first WebViewReady after a layout
                    // build applies the skin, lays out, removes the splash, marks the app ready
                    // and flushes the pending offline notification. Later WebViewReady actions
                    // skip that block because APP_IS_READY stays true.
                    if (actionName.Equals("WebViewReady", StringComparison.OrdinalIgnoreCase))
                    {
                        LocationServices.UpdateLocationStatus(this);

                        if (isUpgradedFromVersion5)
                        {
                            // Set it back to default value if the user upgrade from version 5
                            isUpgradedFromVersion5 = false;
                            // Check ignore battery optimized
                            batteryOptimizationService.CheckBatteryOptimizationAlertPopup();
                        }

                        if (!Core.Constants.Global.AppStateSettings.APP_IS_READY)
                        {
                            layoutScreen.InitializeWhiteLabelAppearance();
                            layoutScreen.ScreenLayout();

                            splashScreenView.RemoveSplash();

                            Core.Constants.Global.AppStateSettings.APP_IS_READY = true;
                            ExecuteOfflineNotificationToWebView();

                            // When the page loads offline with auto-login on and no
                            // NotificationReady has arrived, the native side marks notifications
                            // ready itself and flushes the whole queue.
                            if (!StateSettings.IsConnectedInternet && !Global.APP_NOTIFICATION_READY && Preferences.GetInstance(this.ApplicationContext).LoadBooleanPreference("AutoLoginOn"))
                            {
                                Core.Constants.Global.APP_NOTIFICATION_READY = true;

                                ExecuteQueueAction();
                            }
                        }

                        // Stores the gap between the root view and the wrapper layout heights, for
                        // example 2000 − 1880 = 120 pixels, as the reference value
                        // ViewHeightDifferenceOrigin.
                        StateSettings.ViewHeightDifferenceOrigin = GlobalWrapperLayout.RootView.Height - GlobalWrapperLayout.Height;
                        return;
                    }

                    // The data is a LoginRequestModel in JSON. Only the AutoLogin flag is kept.
                    // When it is on, a Firebase token is requested, and OnComplete(Task) stores it
                    // and passes it to the page.
                    if (actionName.Equals("SaveLoginCredentials", StringComparison.OrdinalIgnoreCase))
                    {
                        LoginRequestModel model = JsonConvert.DeserializeObject<LoginRequestModel>(jsonString);
                        Preferences.GetInstance(this.ApplicationContext).SaveBooleanPreference("AutoLoginOn", model.AutoLogin);

                        if (model.AutoLogin)
                        {
                            FirebaseMessaging.Instance.GetToken().AddOnCompleteListener(this);
                        }

                        return;
                    }

                    // Cancels shown notifications and clears the auto-login and push registration
                    // flags, so the next login has to register for push again.
                    if (actionName.Equals("RemoveSavedCredentials", StringComparison.OrdinalIgnoreCase))
                    {
                        NotificationManager nMgr = (NotificationManager)this.GetSystemService(Context.NotificationService);
                        nMgr.CancelAll();

                        Preferences.GetInstance(this.ApplicationContext).SaveBooleanPreference("AutoLoginOn", false);
                        Preferences.GetInstance(this).SaveBooleanPreference("HasRegistreredForPushNotifications", false);

                        return;
                    }

                    // Clears the active user, carer mode, stored login credentials and the
                    // auto-login flag, resets medication reminders, and deletes the Api group in
                    // the local database, which is the same group that OfflineMode_Request reads
                    // and writes.
                    if (actionName.Equals("LogOut", StringComparison.OrdinalIgnoreCase))
                    {
                        Core.Constants.Global.AppStateSettings.ActiveUser = "";
                        this.caregivers = null;
                        this.carerModeActive = false;

                        Preferences.GetInstance(this).DeleteStringPreference("LoginCredentials");
                        Preferences.GetInstance(this.ApplicationContext).SaveBooleanPreference("AutoLoginOn", false);

                        // Delete content of TakeMyMed
                        TakeMyMeds.TakeMyMeds_ResetToDefault(this);

                        // Delete Offline recent data (Tokens)
                        LocalDatabase db = new LocalDatabase();
                        db.DeleteGroup(AppConfiguration.OfflineMode.Group.Api);
                    }

                    // The flag is deleted and written again as true, so any older value under the
                    // key is replaced.
                    if (actionName.Equals("SaveCacheLocal", StringComparison.OrdinalIgnoreCase))
                    {
                        // Remove Older data
                        Preferences.GetInstance(this).DeleteStringPreference("isAgreedPolicy");

                        // Save Cache to check
                        Preferences.GetInstance(this).SaveBooleanPreference("isAgreedPolicy", true);
                    }

                    // Stores the data unchanged for the barcode scanner flow to read later.
                    if (actionName.Equals("SaveMemberActivationCodeToDevice", StringComparison.OrdinalIgnoreCase))
                    {
                        // Save member_activation_code to share with intent (Barcode Scanner)
                        Preferences.GetInstance(this.ApplicationContext).SaveStringPreference("MemberActivationCode", jsonString);
                    }

                    // Returns the app to an unbranded state: carer mode and reminders are cleared,
                    // the white label name is emptied in memory and in preferences, and the
                    // application web view and appearance are rebuilt.
                    if (actionName.Equals("RedirectToLoginScreen", StringComparison.OrdinalIgnoreCase))
                    {
                        this.caregivers = null;
                        this.carerModeActive = false;

                        // Delete App Data
                        TakeMyMeds.TakeMyMeds_ResetToDefault(this);

                        Core.Constants.Global.AppStateSettings.whiteLabelName = "";
                        Preferences.GetInstance(this).SaveStringPreference("whiteLabelName", "");
                        webViewScreen.InitializeApplicationWebView();
                        layoutScreen.InitializeWhiteLabelAppearance();
                    }

                    if (actionName.Equals("PerformTimeZoneCheckAndPotentialUpdate", StringComparison.OrdinalIgnoreCase))
                    {
                        Timezone.GetInstance(this).PerformTimeZoneCheckAndPotentialUpdate();
                        return;
                    }

                    if (actionName.Equals("ShowTimeZoneChangeNotification", StringComparison.OrdinalIgnoreCase))
                    {
                        Timezone.GetInstance(this).ShowTimeZoneChangeNotification();
                        return;
                    }

                    if (actionName.Equals("RegisterForPushNotifications", StringComparison.OrdinalIgnoreCase))
                    {
                        FirebaseMessaging.Instance.GetToken().AddOnCompleteListener(this);
                        return;
                    }

                    // With WEB_VIEW_READY false, OnResume skips CompleteOnResume and the
                    // lock-screen message replay.
                    if (actionName.Equals("KillAppOnMinimize", StringComparison.OrdinalIgnoreCase))
                    {
                        Core.Constants.Global.AppStateSettings.WEB_VIEW_READY = false;
                        return;
                    }

                    // The data is split on double pipes and empty pieces are skipped. For example
                    // "a||b||" gives ["a","b",""], so caregivers becomes [a, b]. Empty data splits
                    // to [""], whose first piece is empty, which turns carer mode off.
                    if (actionName.Equals("ActivateCareGiverMode", StringComparison.OrdinalIgnoreCase))
                    {
                        string[] caregiverArgs = Regex.Split(jsonString, "\\|\\|");
                        if ((caregiverArgs.Length != 0) && ((caregiverArgs)[0] != ""))
                        {
                            this.carerModeActive = true;
                            this.caregivers = new List<string>();
                            for (int j = 0; j < caregiverArgs.Length; j++)
                            {
                                if (!caregiverArgs[j].Equals(""))
                                {
                                    this.caregivers.Add(caregiverArgs[j]);
                                }
                            }
                        }
                        else
                        {
                            this.caregivers = null;
                            this.carerModeActive = false;
                        }
                        return;
                    }

                    // Spawns a url on an external browser
                    if (actionName.Equals("SpawnExternalUrl", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!jsonString.StartsWith("https://") && !jsonString.StartsWith("http://"))
                        {
                            jsonString = "http://" + jsonString;
                        }
                        Android.Net.Uri uri = Android.Net.Uri.Parse(jsonString);
                        Intent intent = new Intent(Intent.ActionView, uri);
                        // Map links are sent directly to the Maps app activity instead of the
                        // default browser chooser.
                        if (jsonString.Contains("maps.google.com", StringComparison.OrdinalIgnoreCase))
                        {
                            intent.SetClassName("com.google.android.apps.maps", "com.google.android.maps.MapsActivity");
                        }

                        this.StartActivity(intent);
                        return;
                    }

                    // Spawns a mail app with supplied content for send.
                    if (actionName.Equals("SendEmail", StringComparison.OrdinalIgnoreCase))
                    {
                        // The data is a JSON object with optional "email", "subject" and "content"
                        // keys, and a missing key leaves its variable null. "%20" in the subject
                        // becomes a space and "%0D%0A" in the content becomes a newline. For
                        // example "Hi%20there" becomes "Hi there".
                        if (!string.IsNullOrEmpty(jsonString))
                        {
                            try
                            {
                                Dictionary<string, string> emailParameter = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);

                                Intent intent = new Intent(Intent.ActionSend);

                                emailParameter.TryGetValue("email", out string to);
                                emailParameter.TryGetValue("subject", out string subject);
                                emailParameter.TryGetValue("content", out string content);

                                intent.PutExtra(Intent.ExtraEmail, new string[] { to });
                                if (!string.IsNullOrEmpty(subject))
                                {
                                    intent.PutExtra(Intent.ExtraSubject, subject.Replace("%20", " "));
                                }
                                if (!string.IsNullOrEmpty(content))
                                {
                                    intent.PutExtra(Intent.ExtraText, content.Replace("%0D%0A", "\n"));
                                }

                                intent.SetType("text/plain");

                                this.StartActivity(intent);
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                        }

                        return;
                    }

                    // Spawns the phone caller with a supplied phone number.
                    if (actionName.Equals("CallPhoneNumber", StringComparison.OrdinalIgnoreCase))
                    {
                        if (!string.IsNullOrEmpty(jsonString))
                        {
                            // "tel:" is added unless the value already contains it, so "0123"
                            // becomes "tel:0123". ActionDial only opens the dialer with the number
                            // filled in, which needs no call permission.
                            string phoneNumber = jsonString.Contains("tel:") ? jsonString : "tel:" + jsonString;
                            try
                            {
                                Intent callIntent = new Intent(Intent.ActionDial);
                                callIntent.SetData(Android.Net.Uri.Parse(phoneNumber));

                                this.StartActivity(callIntent);
                            }
                            catch (Java.Lang.Exception e)
                            {
                                Toast.MakeText(context, e.ToString(), ToastLength.Short).Show();
                            }
                        }

                        return;
                    }

                    // SET MEMBER NAME
                    if (actionName.Equals("SetMemberName", StringComparison.OrdinalIgnoreCase))
                    {
                        // Only the part before the first triple pipe is used, so "Name|||extra"
                        // stores "Name" as the active user.
                        string[] memberArgs = Regex.Split(jsonString, "\\|\\|\\|");
                        Core.Constants.Global.AppStateSettings.ActiveUser = memberArgs[0];
                        return;
                    }

                    // Spawn a map app configured with supplied location co-ords.
                    if (actionName.Equals("SpawnMap", StringComparison.OrdinalIgnoreCase))
                    {
                        // The first triple-pipe part becomes the map query. The Maps app is tried
                        // first. If launching it throws a Java exception, the same URI is opened
                        // with a generic view intent.
                        string[] mapArgs = Regex.Split(jsonString, "\\|\\|\\|");
                        Android.Net.Uri uri = Android.Net.Uri.Parse("http://maps.google.com/maps?q=" + mapArgs[0] + "&t=m");
                        try
                        {
                            Intent intent = new Intent(Intent.ActionView, uri);
                            intent.SetClassName("com.google.android.apps.maps", "com.google.android.maps.MapsActivity");

                            this.StartActivity(intent);
                        }
                        catch (Java.Lang.Exception e)
                        {
                            debugLog.Error("Exception", e.Message);
                            Intent intent = new Intent(Intent.ActionView, uri);
                            this.StartActivity(intent);
                        }
                        return;
                    }

                    // Spawn a map app configured with supplied location co-ords.
                    if (actionName.Equals("SpawnMapDirections", StringComparison.OrdinalIgnoreCase))
                    {
                        // One part means a destination only. If either stored coordinate is
                        // exactly 0, location is treated as unknown and a plain search is opened;
                        // otherwise the stored position is the start point. With more parts, parts
                        // one and two give the start point, for example "dest|||-33.8|||151.2"
                        // gives saddr=-33.8,151.2 and daddr=dest.
                        string[] mapArgs = Regex.Split(jsonString, "\\|\\|\\|");
                        Android.Net.Uri uri = null;
                        if (mapArgs.Length <= 1)
                        {
                            if (Core.Constants.Global.AppStateSettings.MyLocation_Latitude == 0 || Core.Constants.Global.AppStateSettings.MyLocation_Longitude == 0)
                            {
                                uri = Android.Net.Uri.Parse("http://maps.google.com/maps?q=" + mapArgs[0] + "&t=m");
                            }
                            else
                            {
                                uri = Android.Net.Uri.Parse("http://maps.google.com/maps?saddr=" + Core.Constants.Global.AppStateSettings.MyLocation_Latitude + "," + Core.Constants.Global.AppStateSettings.MyLocation_Longitude + "&daddr=" + mapArgs[0] + "&t=m");
                            }
                        }
                        else
                        {
                            uri = Android.Net.Uri.Parse("http://maps.google.com/maps?saddr=" + mapArgs[1] + "," + mapArgs[2] + "&daddr=" + mapArgs[0] + "&t=m");
                        }
                        try
                        {
                            Intent intent = new Intent(Intent.ActionView, uri);
                            intent.SetClassName("com.google.android.apps.maps", "com.google.android.maps.MapsActivity");
                            this.StartActivity(intent);
                        }
                        catch (Java.Lang.Exception e)
                        {
                            debugLog.Error("Exception", e.Message);
                            Intent intent = new Intent(Intent.ActionView, uri);
                            this.StartActivity(intent);
                        }
                        return;
                    }

                    // Pass back data to the caller web container.
                    if (actionName.Equals("TakeMyMeds_RetrieveData", StringComparison.OrdinalIgnoreCase))
                    {
                        // Sends the stored reminders to the page, then either runs the one-time
                        // battery optimization request, clearing its flag first, or only checks
                        // whether the optimization alert should be shown.
                        TakeMyMeds.PassTakeMyMedsNotifications(this);

                        if (Core.Constants.Global.AppStateSettings.checkBatteryOptimizationWhileLoadingAlarmSetting)
                        {
                            Core.Constants.Global.AppStateSettings.checkBatteryOptimizationWhileLoadingAlarmSetting = false;
                            batteryOptimizationService.RequestIgnoreBatteryOptimization(actionName, "");
                        }
                        else
                        {
                            batteryOptimizationService.CheckBatteryOptimizationAlertPopup();
                        }

                        return;
                    }

                    if (actionName.Equals("TakeMyMeds_DefaultData", StringComparison.OrdinalIgnoreCase))
                    {
                        TakeMyMeds.TakeMyMeds_ResetToDefault(this);
                        TakeMyMeds.PassTakeMyMedsNotifications(this);
                        return;
                    }

                    // Saving a reminder goes through the battery optimization request. The
                    // OnActivityResult branch for IGNORE_BATTERY_OPTIMIZATION_CODE uses alarmType
                    // and alarmSettings to save the reminder or disable alarms.
                    if (actionName.Equals("TakeMyMeds_SaveNotification", StringComparison.OrdinalIgnoreCase))
                    {
                        batteryOptimizationService.RequestIgnoreBatteryOptimization(actionName, jsonString);
                        return;
                    }

                    // Saves the notification alert to the preference
                    if (actionName.Equals("TakeMyMeds_SaveAlertSound", StringComparison.OrdinalIgnoreCase))
                    {
                        TakeMyMeds.TakeMyMeds_SaveAlert(this, jsonString);
                        return;
                    }

                    if (actionName.Equals("TakeMyMeds_SavePrivacyMode", StringComparison.OrdinalIgnoreCase))
                    {
                        TakeMyMeds.TakeMyMeds_SavePrivacyMode(this, jsonString);
                        return;
                    }

                    if (actionName.Equals("TakeMyMeds_DeleteNotification", StringComparison.OrdinalIgnoreCase))
                    {
                        // The data must be an integer string, because int.Parse throws
                        // FormatException on anything else.
                        TakeMyMeds.TakeMyMeds_DeleteNotification(this, int.Parse(jsonString));
                        return;
                    }

                    // Both flags are true only for the text "true" in any case, and a missing key
                    // counts as false. Enabled in-app review runs when the user asked for it or
                    // when no popup was shown recently. With review disabled, only a user request
                    // opens the store page. An automatic request with review disabled does
                    // nothing.
                    if (actionName.Equals("RateApp", StringComparison.OrdinalIgnoreCase))
                    {
                        Dictionary<string, string> reviewDictionary = JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString);
                        reviewDictionary.TryGetValue("isInAppReviewEnabled", out var isInAppReviewEnabledString);
                        var isInAppReviewEnabled = "true".Equals(isInAppReviewEnabledString, StringComparison.OrdinalIgnoreCase);

                        reviewDictionary.TryGetValue("isTriggeredByUser", out var isTriggeredByUserString);
                        var isTriggeredByUser = "true".Equals(isTriggeredByUserString, StringComparison.OrdinalIgnoreCase);

                        if (isInAppReviewEnabled)
                        {
                            if (isTriggeredByUser || !HasInAppReviewPopupBeenShownRecently())
                            {
                                RequestInAppReview();
                            }
                        }
                        else if (isTriggeredByUser)
                        {
                            OpenGooglePlay();
                        }
                        return;
                    }

                    if (actionName.Equals("ShowRichMessage", StringComparison.OrdinalIgnoreCase))
                    {
                        // The data is split on three hyphens and the parts go to the message
                        // service in order.
                        string[] messageParts = Regex.Split(jsonString, "\\-\\-\\-");
                        messageService.ShowRichMessage(messageParts, this);
                        return;
                    }

                    // SavePharmacyLogoToCache
                    if (actionName.Equals("SavePharmacyLogoToCache", StringComparison.OrdinalIgnoreCase))
                    {
                        string filename = jsonString;
                        // The logo is fetched again when the stored logo file name differs from
                        // the one given or when no cached logo is available.
                        if (!Preferences.GetInstance(this).LoadStringPreference("pharmacyLogoName").Equals(filename) || pharmacyService.GetPharmacyLogo() == null)
                        {
                            LoadPharmacyLogoTask loadPharmacyLogoTask = new LoadPharmacyLogoTask("http://www.pharmacy-portal.example/Content/pharmacyimages/", filename, this);
                            loadPharmacyLogoTask.Execute(new Java.Lang.Void[3]);
                        }
                        return;
                    }

                    // Toggles the GPS services
                    if (actionName.Equals("ToggleGPS", StringComparison.OrdinalIgnoreCase))
                    {
                        // "0" turns GPS off and stops updates. Any other value turns it on and
                        // stores the third action part as a script to run after the permission
                        // check. If starting location services sets the status to
                        // rejected-globally straight away, the script runs now; otherwise
                        // OnRequestPermissionsResult runs it.
                        if (jsonString.Equals("0"))
                        {
                            this.isGPSEnabled = false;
                            LocationServices.StopRequestingUpdates(this);
                        }
                        else
                        {
                            this.isGPSEnabled = true;
                            Core.Constants.Global.AppStateSettings.MyLocationStatus = "";
                            scriptRunAfter = args.Length > 2 ? args[2] : string.Empty;
                            LocationServices.InitiateLocationServices(this);
                            if (Core.Constants.Global.AppStateSettings.MyLocationStatus == LocationServices.LOCATIONSTATUS_REJECTEDGLOBALLY)
                            {
                                RunScriptAfterCheckPermission();
                            }
                        }
                        return;
                    }

                    // Allow push notifications
                    if (actionName.Equals("AllowNotification", StringComparison.OrdinalIgnoreCase))
                    {
                        // When notifications are off and the data is "1", the app notification
                        // settings screen is opened, and its result reports the new status. In
                        // every other case the current status is sent to the page at once.
                        var didAllowNotification = NotificationManagerCompat.From(this).AreNotificationsEnabled();
                        if (!didAllowNotification && jsonString.Equals("1"))
                        {
                            Intent intent = new Intent();
                            intent.SetAction(Android.Provider.Settings.ActionAppNotificationSettings);
                            // From API 26 the settings screen takes the package through the
                            // standard extra. Older versions read the package name and uid through
                            // the string extras used below.
                            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                            {
                                intent.PutExtra(Android.Provider.Settings.ExtraAppPackage, this.PackageName);
                            }
                            else
                            {
                                intent.PutExtra("app_package", this.PackageName);
                                intent.PutExtra("app_uid", this.ApplicationInfo.Uid);
                            }

                            this.StartActivityForResult(intent, Core.Constants.Global.ACTIVITY_RESULT_TURN_ON_NOTIFICATION);
                        }
                        else
                        {
                            PostNotificationToWebView("NotificationStatus", new
                            {
                                isNotificationEnable = didAllowNotification
                            });
                        }

                        return;
                    }

                    if (actionName.Equals("PromptRateAppDialog", StringComparison.OrdinalIgnoreCase))
                    {
                        // Shown as a cancelable dialog fragment. This branch does not return, but
                        // no later check can match the name.
                        RateAppDialogFragment ratedAppDialog = new RateAppDialogFragment();
                        ratedAppDialog.Cancelable = true;
                        ratedAppDialog.Show(this.SupportFragmentManager, "");
                    }

                    if (actionName.Equals("LikeOnFacebook", StringComparison.OrdinalIgnoreCase))
                    {
                        Utilities.LikeUsOnFacebook();
                        return;
                    }

                    // Launch the package camera app in order to take a photo of the script.
                    if (actionName.Equals("TakeScriptPhoto", StringComparison.OrdinalIgnoreCase))
                    {
                        // mIsCameraOpen stops a second capture from starting while one is in
                        // progress. Every exit path of this branch, and the permission and result
                        // handlers, clear it again.
                        if (mIsCameraOpen)
                            return;
                        mIsCameraOpen = true;

                        Intent takePictureIntent = new Intent(MediaStore.ActionImageCapture);
                        // A capture starts only if some app can handle the capture intent and the
                        // request carries an id. The id becomes both the photoMap key and the temp
                        // file prefix, and the data is kept as the photo's authentication token.
                        if ((takePictureIntent.ResolveActivity(this.PackageManager) != null) && !string.IsNullOrEmpty(actionId))
                        {
                            Controls.PhotoData newPhotoData = new Controls.PhotoData();
                            string newPhotoId = actionId;
                            newPhotoData.mPhotoAuthenticationToken = jsonString;

                            try
                            {
                                // The image is written to a temp .jpg in the external cache. The
                                // path gets a "file:" prefix so OnActivityResult can parse it back
                                // into a file URI.
                                Java.IO.File photoFile = Java.IO.File.CreateTempFile(newPhotoId, ".jpg", ExternalCacheDir);
                                newPhotoData.mCurrentPhotoPath = "file:" + photoFile.AbsolutePath;

                                if (newPhotoData.mCurrentPhotoPath != null)
                                {
                                    // Ids must be unique among entries still in photoMap, since
                                    // Dictionary.Add throws ArgumentException on a repeated key.
                                    photoMap.Add(newPhotoId, newPhotoData);

                                    // The camera app receives a content URI from FileProvider
                                    // rather than a raw file path. The authority must match a
                                    // FileProvider declared for this package.
                                    Android.Net.Uri photoURI = FileProvider.GetUriForFile(this, Utilities.GetPackageName() + ".provider", photoFile);

                                    takePictureIntent.PutExtra(MediaStore.ExtraOutput, photoURI);
                                    takePictureIntent.PutExtra("android.intent.extra.screenOrientation", (int)this.Resources.Configuration.Orientation);

                                    // On API 23 and above, the intent is parked in cameraIntent
                                    // and a permission is requested: the camera first when it is
                                    // missing, otherwise the storage or media permission for the
                                    // API level. The permission callbacks then launch the parked
                                    // intent. Below API 23 the capture starts at once.
                                    if ((int)Build.VERSION.SdkInt >= 23)
                                    {
                                        if (ContextCompat.CheckSelfPermission(this, Android.Manifest.Permission.Camera) != Android.Content.PM.Permission.Granted)
                                        {
                                            this.cameraIntent = takePictureIntent;
                                            ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.Camera }, LocationServices.MYCAMERA_REQUEST_CODE);
                                        }
                                        else if ((int)Build.VERSION.SdkInt >= 33)
                                        {
                                            this.cameraIntent = takePictureIntent;
                                            ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.ReadMediaImages }, READ_MEDIA_IMAGES_REQUEST_CODE);
                                        }
                                        else if ((int)Build.VERSION.SdkInt < 33)
                                        {
                                            this.cameraIntent = takePictureIntent;
                                            ActivityCompat.RequestPermissions(this, new string[] { Android.Manifest.Permission.WriteExternalStorage }, LocationServices.MYWRITER_REQUEST_CODE);
                                        }
                                        else
                                        {
                                            this.StartActivityForResult(takePictureIntent, Core.Constants.Global.ACTIVITY_RESULT_TAKE_PHOTO);
                                        }
                                    }
                                    else
                                    {
                                        this.StartActivityForResult(takePictureIntent, Core.Constants.Global.ACTIVITY_RESULT_TAKE_PHOTO);
                                    }
                                }
                            }
                            catch (Java.IO.IOException e)
                            {
                                debugLog.Error("picture", "exception", e);
                                genericAlertDialog = new Android.App.AlertDialog.Builder(this).SetPositiveButton("OK", new DialogInterfaceListener(this)).SetMessage("").SetCancelable(true).Show();
                                mIsCameraOpen = false;
                            }
                        }
                        else
                        {
                            // With no camera app or no id, nothing is launched and no reply is
                            // sent; only the guard is released.
                            mIsCameraOpen = false;
                        }
                        return;
                    }

                    if (actionName.Equals("ForceReskin", StringComparison.OrdinalIgnoreCase))
                    {
                        // The data is "name|||flag". The skin is reapplied only when the name
                        // differs from the current one. The flag is true only for "true" in any
                        // case, so "skinA|||TRUE" enables health results.
                        string[] skinArgs = Regex.Split(jsonString, "\\|\\|\\|");
                        if (Core.Constants.Global.AppStateSettings.whiteLabelName != skinArgs[0])
                        {
                            Core.Constants.Global.AppStateSettings.whiteLabelName = skinArgs[0];
                            Core.Constants.Global.AppStateSettings.isSupportHealthResults = Java.Lang.Boolean.ParseBoolean(skinArgs[1]);

                            layoutScreen.InitializeWhiteLabelAppearance();
                        }
                        return;
                    }
                    if (actionName.Equals("BarcodeScanner", StringComparison.OrdinalIgnoreCase))
                    {
                        barcodeService.BarcodeScan();
                        return;
                    }
                    // Each sleep diary write replies true immediately after the call returns,
                    // whatever that call did.
                    if (actionName.Equals("saveSleepDiaryNotification", StringComparison.OrdinalIgnoreCase))
                    {
                        batteryOptimizationService.RequestIgnoreBatteryOptimization(actionName, jsonString);
                        PostActionToWebView("saveSleepDiaryNotification", true, null);
                        return;
                    }
                    if (actionName.Equals("deleteSleepDiaryNotification", StringComparison.OrdinalIgnoreCase))
                    {
                        SleepDiaryAlarm.DeleteSleepDiaryNotificationByResponseId(this, jsonString);
                        PostActionToWebView("deleteSleepDiaryNotification", true, null);
                        return;
                    }
                    if (actionName.Equals("saveSleepDiaryResponse", StringComparison.OrdinalIgnoreCase))
                    {
                        SleepDiaryQuestionnaire.SaveSleepDiaryResponse(this, jsonString);
                        PostActionToWebView("saveSleepDiaryResponse", true, null);
                        return;
                    }
                    if (actionName.Equals("deleteSleepDiaryResponse", StringComparison.OrdinalIgnoreCase))
                    {
                        SleepDiaryQuestionnaire.DeleteSleepDiaryResponseByDiaryId(this, jsonString);
                        PostActionToWebView("deleteSleepDiaryResponse", true, null);
                        return;
                    }
                    if (actionName.Equals("getAllSleepDiaryNotifications", StringComparison.OrdinalIgnoreCase))
                    {
                        // The result object's string form is parsed again with JsonConvert, so the
                        // page receives a JSON value instead of a quoted string.
                        var result = SleepDiaryAlarm.LoadAllSleepDiaryNotifications(context).ToString();
                        PostActionToWebView("getAllSleepDiaryNotifications", JsonConvert.DeserializeObject(result), null);
                        return;
                    }
                    if (actionName.Equals("getSleepDiaryNotificationByResponseId", StringComparison.OrdinalIgnoreCase))
                    {
                        var result = SleepDiaryAlarm.GetSleepDiaryNotification(context, jsonString).ToString();
                        PostActionToWebView("getSleepDiaryNotificationByResponseId", JsonConvert.DeserializeObject(result), null);
                        return;
                    }
                    if (actionName.Equals("getAllSleepDiaryResponses", StringComparison.OrdinalIgnoreCase))
                    {
                        var result = SleepDiaryQuestionnaire.GetAllSleepDiaryResponses(context).ToString();
                        PostActionToWebView("getAllSleepDiaryResponses", JsonConvert.DeserializeObject(result), null);
                        return;
                    }
                    if (actionName.Equals("getSleepDiaryResponseByResponseId", StringComparison.OrdinalIgnoreCase))
                    {
                        var result = SleepDiaryQuestionnaire.GetSleepDiaryResponseByResponseId(context, jsonString).ToString();
                        PostActionToWebView("getSleepDiaryResponseByResponseId", JsonConvert.DeserializeObject(result), null);
                        return;
                    }
                    if (actionName.Equals("TakeMyMeds_RetrieveData_And_CheckBatteryOptimization", StringComparison.OrdinalIgnoreCase))
                    {
                        TakeMyMeds.PassTakeMyMedsNotifications(this);

                        //Handle clinked sound of alarm when app is on background
                        if (this.Intent.GetStringExtra("response_id") != null)
                        {
                            var responseId = this.Intent.GetStringExtra("response_id");
                            var currentAlarm = SleepDiaryAlarm.GetSleepDiaryNotification(this, responseId);
                            string result;
                            if(currentAlarm == null)
                            {
                                result = this.Intent.GetStringExtra(SleepDiaryAlarm.SLEEPDIARYALARM);
                            } else
                            {
                                result = currentAlarm.ToString();
                            }
                            PostActionToWebView("TakeMyMeds_RetrieveData_And_CheckBatteryOptimization", result, null);
                        }

                        if (Core.Constants.Global.AppStateSettings.checkBatteryOptimizationWhileLoadingAlarmSetting)
                        {
                            Core.Constants.Global.AppStateSettings.checkBatteryOptimizationWhileLoadingAlarmSetting = false;
                            batteryOptimizationService.RequestIgnoreBatteryOptimization("", "");
                        }
                        else
                        {
                            batteryOptimizationService.CheckBatteryOptimizationAlertPopup();
                        }

                        return;
                    }
                    if (actionName.Equals("SleepDiary_DefaultData", StringComparison.OrdinalIgnoreCase))
                    {
                        SleepDiaryAlarm.DisableAllSleepDiaryNotifications(this);
                        return;
                    }
                    // Get application information
                    if (actionName.Equals("AppInfo", StringComparison.OrdinalIgnoreCase))
                    {
                        // Reports platform, framework, SDK level, device model and the device UUID
                        // to the page.
                        var appInfo = new Dictionary<string, string> { { "appPlatform", "Android" }, { "framework", "Xamarin" },
                            { "oSVersion", Build.VERSION.Sdk }, { "deviceModel", Build.Model },
                            { "uniqueDeviceIdentifier", new DeviceUuidFactory(this).GetDeviceUuid().ToString() } };
                        PostActionToWebView("AppInfo", appInfo, null);
                        return;
                    }
                    // Get Gps Location
                    if (actionName.Equals("GetGpsLocation", StringComparison.OrdinalIgnoreCase))
                    {
                        LocationServices.InitiateLocationServices(context);
                        return;
                    }
                    // Get Gps Permission Status
                    if (actionName.Equals("GpsLocationStatus", StringComparison.OrdinalIgnoreCase))
                    {
                        // Update latest status
                        LocationServices.GetLocationStatus(context);
                        // The status string is read after GetLocationStatus refreshes it, and may
                        // be empty, rejected-globally or another status value.
                        PostActionToWebView("GpsLocationStatus", Core.Constants.Global.AppStateSettings.MyLocationStatus, null);
                        return;
                    }
                    // Exit application
                    if (actionName.Equals("ExitApp", StringComparison.OrdinalIgnoreCase))
                    {
                        this.FinishAffinity();
                        return;
                    }
                    // Check notification
                    if (actionName.Equals("NotificationReady", StringComparison.OrdinalIgnoreCase))
                    {
                        // Only "true" in any case marks notifications ready. The queue is then
                        // flushed, sending everything when ready and only kept items when not, and
                        // the resulting flag is sent back.
                        Core.Constants.Global.APP_NOTIFICATION_READY = "true".Equals(jsonString, StringComparison.OrdinalIgnoreCase);

                        ExecuteQueueAction();

                        PostActionToWebView("NotificationReady", Core.Constants.Global.APP_NOTIFICATION_READY, null);
                        return;
                    }
                    // Keep Login / Simplelogin
                    if (actionName.Equals("KeepLogin", StringComparison.OrdinalIgnoreCase))
                    {
                        // The preference is written only when the value changes.
                        if (Preferences.GetInstance(this).LoadStringPreference("KeepLogin") != jsonString)
                        {
                            Preferences.GetInstance(this).SaveStringPreference("KeepLogin", jsonString);
                        }
                        return;
                    }
                    // Set goes to offline mode for background
                    if (actionName.Equals("DEVICE_GOES_OFFLINE", StringComparison.OrdinalIgnoreCase))
                    {
                        // Set offline status
                        if (bool.TryParse(jsonString, out bool status) && status)
                        {
                            lastOfflineStatus = status;
                            this.InitGlobalLayout(true);
                        }
                        return;
                    }
                    if (actionName.Equals("GetOfflineStatus", StringComparison.OrdinalIgnoreCase))
                    {
                        PostActionToWebView("GetOfflineStatus", lastOfflineStatus, null);
                        return;
                    }
                    // Get WhilteLabelName
                    if (actionName.Equals("GetWhiteLabelName", StringComparison.OrdinalIgnoreCase))
                    {
                        var data = new { whiteLabelName = JalnoTec.Droid.Settings.Preferences.GetInstance(Android.App.Application.Context).LoadStringPreference("whiteLabelName") };
                        PostActionToWebView("GetWhiteLabelName", data, null);
                        return;
                    }
                    // Offline mode request from webview
                    if (actionName.Equals("OfflineMode_Request", StringComparison.OrdinalIgnoreCase))
                    {
                        // The data is a JSON request with Action, Kind and optional Data. The
                        // reply starts as status 500 and becomes 200 once the request
                        // deserializes. POST stores Data under Kind in the Api group, GET returns
                        // the stored value or "{}", and DELETE removes it. An unknown action still
                        // answers 200 with empty data. Any exception, including one from the
                        // blocking database calls, resets the status to 500.
                        var dictOfflineData = new Dictionary<string, object> { { "status", 500 }, { "data", "" } };
                        try
                        {
                            OfflineRequestModel offlineData = JsonConvert.DeserializeObject<OfflineRequestModel>(jsonString);
                            if (offlineData != null)
                            {
                                LocalDatabase db = new LocalDatabase();

                                dictOfflineData["status"] = 200;

                                switch (offlineData.Action ?? "")
                                {
                                    // POST or UPDATE
                                    case "POST":
                                        if (!string.IsNullOrEmpty(offlineData.Data))
                                        {
                                            dictOfflineData["data"] = (db.SaveStoreAsync(new LocalStore()
                                            {
                                                Group = AppConfiguration.OfflineMode.Group.Api,
                                                Key = offlineData.Kind,
                                                Value = offlineData.Data,
                                                CreateDate = DateTime.UtcNow
                                            }).Result).ToString();
                                        }
                                        break;
                                    // GET
                                    case "GET":
                                        var store = db.GetStoreByKeyAndGroupAsync(offlineData.Kind, AppConfiguration.OfflineMode.Group.Api).Result;
                                        dictOfflineData["data"] = store?.Value ?? "{}";
                                        break;
                                    // DELETE
                                    case "DELETE":
                                        dictOfflineData["data"] = (db.DeleteStoreByKeyAndGroupAsync(offlineData.Kind, AppConfiguration.OfflineMode.Group.Api).Result).ToString();
                                        break;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            dictOfflineData["status"] = 500;
                            debugLog.Error("offline mode:", ex.Message);
                        }

                        PostActionToWebView("OfflineMode_Request", dictOfflineData, null);
                        return;
                    }
                    // Sign in External Auth Provider
                    if (actionName.Equals("ExternalSignInRequest", StringComparison.OrdinalIgnoreCase))
                    {
                        authService.HandleExternalAuth(jsonString);
                        return;
                    }
                    // Sign out External Auth Provider
                    if (actionName.Equals("ExternalLogoutRequest", StringComparison.OrdinalIgnoreCase))
                    {
                        authService.HandleExternalLogout(jsonString);
                        return;
                    }
                    // check whether support custom tabs
                    if (actionName.Equals("IsSupportedCustomTabsRequest", StringComparison.OrdinalIgnoreCase))
                    {
                        // Reports whether Chrome can serve custom tabs, based on its version and
                        // whether it is enabled.
                        PostActionToWebView("IsSupportedCustomTabsRequest", IsSupportCustomTabs(), null);
                        return;
                    }
                    // WebView reload
                    if (actionName.Equals("WebViewReload", StringComparison.OrdinalIgnoreCase))
                    {
                        // WebView methods must run on the UI thread, so the reload is posted to
                        // the main thread.
                        Xamarin.Essentials.MainThread.BeginInvokeOnMainThread(() =>
                        {
                            WrapperWebView.Reload();
                        });
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Until the page is ready, keys get the default handling. Afterwards Back on "home" or
        /// "/home" asks before exiting, and Back on "pre-login" or on a screen whose name starts
        /// with "?" closes the activity. Every other screen passes Back to the page as a BackAction
        /// notification, which is sent even before notifications are ready.
        /// </summary>
        public override bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            if (Core.Constants.Global.AppStateSettings.APP_IS_READY)
            {
                if (keyCode == Keycode.Back)
                {
                    if (!string.IsNullOrEmpty(Core.Constants.Global.CURRENT_SCREEN))
                    {
                        if (Regex.IsMatch(Core.Constants.Global.CURRENT_SCREEN, "^/?home$", RegexOptions.IgnoreCase))
                        {
                            new AlertDialog.Builder(context)
                                          .SetMessage("Are you sure you want to exit?")
                                          .SetPositiveButton("Yes", layoutScreen.YesExitDialog)
                                          .SetNeutralButton("No", layoutScreen.NoExitDialog)
                                          .Show();

                            return true;
                        }
                        else if (Regex.IsMatch(Core.Constants.Global.CURRENT_SCREEN, "^/?(pre-login$|\\?)", RegexOptions.IgnoreCase))
                        {
                            this.Finish();
                            return true;
                        }
                    }
                    PostNotificationToWebView("BackAction", true);
                    return true;
                }
            }

            return base.OnKeyDown(keyCode, e);
        }

        /// <summary>
        /// On return from the background, the frontend version stored locally, or the built-in
        /// constant if none is stored, is compared with the latest version in the published config.
        /// The page reloads only when the versions differ and the current screen is in
        /// RELOADED_SCREENS. Otherwise the old version stays stored, so the check repeats on the
        /// next restart. An empty latest version stops the check without saving anything.
        /// </summary>
        protected override void OnRestart()
        {
            base.OnRestart();

            const string apk_frontend_version = "6.0.0";
			
            if (StateSettings.IsConnectedInternet)
            {
                // Until we have mechanism for hotplugging new AppConfiguration values,
                // we'll compare the frontend versions here.
                var currentFrontendVersion = Preferences.GetInstance(context).LoadStringPreference("CurrentFrontendVersion");
                if (string.IsNullOrEmpty(currentFrontendVersion))
                {
                    currentFrontendVersion = apk_frontend_version;
                }

                var latestFrontendVersion = RestService.GetMobiVersionFromAppConfigJsonStringOnS3();
                if (string.IsNullOrEmpty(latestFrontendVersion))
                {
                    return;
                }

                if (currentFrontendVersion != latestFrontendVersion && Global.RELOADED_SCREENS.Contains(Global.CURRENT_SCREEN.ToLower()))
                {
                    // Reload
                    currentFrontendVersion = latestFrontendVersion;
                    WrapperWebView.Reload();
                }
                Preferences.GetInstance(context).SaveStringPreference("CurrentFrontendVersion", currentFrontendVersion);
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
        }

        protected override void OnDestroy()
        {
            // The receiver is removed from the application context it was registered on. The
            // static event handler is detached so the event no longer refers to this destroyed
            // instance.
            Android.App.Application.Context.UnregisterReceiver(networkStatusReceiver);
            OfflinePackage.GetConfigStatusEvent -= configStatusHandler;
            base.OnDestroy();
        }

        /// <summary>
        /// Set to true in OnCreate, and static, so it is seen across instances.
        /// </summary>
        public static bool IsMainFlow = false;
        public static bool isActivityPaused { get; set; } = false;

        /// <summary>
        /// Marks the activity active, reloads the saved white label name, and tells a ready page
        /// that the app has resumed. When WEB_VIEW_READY is set, timers that were running at pause
        /// are flagged to run again, the layout finishes resuming, and a message opened from the
        /// lock screen is handled once.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            isActivityPaused = false;
            Activity.AuthCallbackActivity.Cancel();
            Core.Constants.Global.AppStateSettings.whiteLabelName = Preferences.GetInstance(this).LoadStringPreference("whiteLabelName");

            if (Core.Constants.Global.AppStateSettings.APP_IS_READY)
            {
                PostNotificationToWebView("DEVICE_ON_RESUME", true);
            }

            if (Core.Constants.Global.AppStateSettings.WEB_VIEW_READY)
            {
                if (restartTimersUponGettingActive)
                {
                    Core.Constants.Global.AppStateSettings.KEEP_TIMER_RUNNING = true;
                }
                layoutScreen.CompleteOnResume();

                if (this.IsOpenMessageFromLockScreen)
                {
                    this.IsOpenMessageFromLockScreen = false;
                    this.HandleReceiveNotification(Intent);
                }
            }
        }

        /// <summary>
        /// Location updates stop while paused. KEEP_TIMER_RUNNING is moved into
        /// restartTimersUponGettingActive and cleared. For example, true at pause gives false
        /// during the pause and true again in OnResume, provided WEB_VIEW_READY is set then.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            isActivityPaused = true;

            // Stop location updates
            LocationServices.StopRequestingUpdates(this);

            if (Core.Constants.Global.AppStateSettings.KEEP_TIMER_RUNNING)
            {
                restartTimersUponGettingActive = true;
                Core.Constants.Global.AppStateSettings.KEEP_TIMER_RUNNING = false;
            }
            else
            {
                restartTimersUponGettingActive = false;
            }
        }

        /// <summary>
        /// Runs three independent checks on one intent: deep-link data, a push payload and a target
        /// tab. Each match becomes a notification to the page, which may be queued until the page
        /// is ready.
        /// </summary>
        public void HandleReceiveNotification(Android.Content.Intent intent)
        {
            Android.Net.Uri data = intent.Data;
            if (data != null)
            {
                // Links to the listed hosts carry a password reset, and the "user" and "token"
                // query parameters are passed on, null when absent. Any other link with a path
                // other than "/" sends its last segment, so a path of "/a/123" sends "123".
                if (new[] { "lewis.app", "npa.app", "medexpress.app" }.Contains(data.Host))
                {
                    var dataDict = new Dictionary<string, string> { { "user", data.GetQueryParameter("user") }, { "token", data.GetQueryParameter("token") } };
                    PostNotificationToWebView("ResetPassword", dataDict);
                }
                else if (!string.IsNullOrEmpty(data.Path) && !"/".Equals(data.Path))
                {
                    PostNotificationToWebView("EScriptNotification", new { value = data.LastPathSegment });
                }
            }

            PushMessage message = PushMessage.GenerateFromPayload(intent.GetStringExtra("payload"));
            string lastActionedNotificationId = Preferences.GetInstance(this).LoadStringPreference("LastActionedPushNotificationID");
            // The ID of the last push acted on is saved in preferences, so the same payload seen
            // again through OnCreate, OnResume or OnNewIntent is not posted twice.
            if (message != null && !message.ID.Equals(lastActionedNotificationId, StringComparison.OrdinalIgnoreCase))
            {
                Preferences.GetInstance(context).SaveStringPreference("LastActionedPushNotificationID", message.ID);
                PostNotificationToWebView("Message", new { value = message.InboxMessageID });
            }

            if (intent.GetStringExtra("set_tab") != null)
            {
                switch (intent.GetStringExtra("set_tab"))
                {
                    case "TAKEMYMEDS":
                        // The notification id defaults to 0 when the extra is absent. It is posted
                        // only if that reminder still exists.
                        if (TakeMyMeds.GetTakeMyMedsNotification(intent.GetIntExtra("notification_id", 0), (MainActivity)context) != null)
                        {
                            PostNotificationToWebView("TakeMyMed", new { value = intent.GetIntExtra("notification_id", 0) });
                        }
                        break;
                    case "SLEEPDIARY":
                        // The reply always carries today's date as yyyy-MM-dd. Id and title come
                        // from the stored alarm, or from the serialized alarm in the intent if the
                        // stored one has been deleted.
                        var currentAlarm = SleepDiaryAlarm.GetSleepDiaryNotification(this, intent.GetStringExtra("response_id"));
                        Dictionary<string, string> dataDictionary = new Dictionary<string, string>();
                        if (currentAlarm == null)
                        {
                            // alarm has been deleted
                            object sleepDiaryAlarm = JsonConvert.DeserializeObject(intent.GetStringExtra(SleepDiaryAlarm.SLEEPDIARYALARM));
                            dataDictionary.Add("messageId", (sleepDiaryAlarm as Newtonsoft.Json.Linq.JObject)?["responseId"]?.ToString());
                            dataDictionary.Add("title", (sleepDiaryAlarm as Newtonsoft.Json.Linq.JObject)?["title"]?.ToString());
                            dataDictionary.Add("date", String.Format("{0:yyyy-MM-dd}", DateTime.Now));
                        }
                        else
                        {
                            dataDictionary.Add("messageId", currentAlarm.GetString("responseId"));
                            dataDictionary.Add("title", currentAlarm.GetString("title"));
                            dataDictionary.Add("date", String.Format("{0:yyyy-MM-dd}", DateTime.Now));
                        }
                        PostNotificationToWebView("SleepDiary", dataDictionary);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The new intent is handled directly. The activity's Intent property is not replaced, so
        /// InitAppSetting and the sleep diary lookups still read the original launch intent.
        /// </summary>
        protected override void OnNewIntent(Intent i)
        {
            this.HandleReceiveNotification(i);

            base.OnNewIntent(i);
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            return base.OnPrepareOptionsMenu(menu);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return base.OnCreateOptionsMenu(menu);
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            MedLogger.I("onConfigurationChanged", "Config changed: " + newConfig.ToString());
        }

        /// <summary>
        /// From API 28 the recents entry uses the icon resource id; older versions use the bitmap.
        /// </summary>
        public ActivityManager.TaskDescription GetTask(string brandAppName, Bitmap bm, int icon, Color color)
        {
            if ((int)Android.OS.Build.VERSION.SdkInt >= 28)
            {
                return new ActivityManager.TaskDescription(brandAppName, icon, color);
            }
            return new ActivityManager.TaskDescription(brandAppName, bm, color);
        }

        public Handler handlerWaitForWebView { get; set; } = new Android.OS.Handler();

        public Handler handlerTimerChecks { get; set; } = new Android.OS.Handler();

        /// <summary>
        /// 90 days in milliseconds is 7,776,000,000, which is above the int maximum of
        /// 2,147,483,647, so the literal needs the long suffix.
        /// </summary>
        public long FILE_EXPIRY_TIME { get; set; } = 7776000000L; // 90 * 24 * 3600 * 1000;

        public bool isGPSEnabled { get; set; } = true;
        /// <summary>
        /// Read from the shared constants on every access and not cached here.
        /// </summary>
        private bool IS_SCREEN_SIZE_SUPPORTED => JalnoTec.Core.Constants.Constants.IS_SCREEN_SIZE_SUPPORTED;

        public bool IsConnected()
        {
            // Returns false when there is no active network, because ActiveNetworkInfo is then
            // null.
            NetworkInfo networkInfo = ((ConnectivityManager)GetSystemService(ConnectivityService)).ActiveNetworkInfo;
            return (networkInfo != null && networkInfo.IsConnected);
        }

        /// <summary>
        /// Runs the stored script at most once: it is cleared right after evaluation, and an empty
        /// value does nothing.
        /// </summary>
        public void RunScriptAfterCheckPermission()
        {
            if (!string.IsNullOrEmpty(scriptRunAfter))
            {
                WrapperWebView.EvaluateJavascript(scriptRunAfter);
                scriptRunAfter = string.Empty;
            }
        }

        public override Context CreateDisplayContext(Display display)
        {
            return base.CreateDisplayContext(display);
        }

        /// <summary>
        /// While interaction is disabled, every touch is dropped before reaching any view.
        /// Otherwise the event is dispatched and always reported as handled, whatever the base call
        /// returned.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            if (!Core.Constants.Global.AppStateSettings.USER_INTERACTION_ENABLED)
            {
                return false;
            }
            base.DispatchTouchEvent(ev);
            return true;
        }

        /// <summary>
        /// Handles all results started from this activity, matched by request code: script photo
        /// capture, video tour, battery optimization, notification settings and the web file
        /// chooser (124).
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent intent)
        {
            if (requestCode == Core.Constants.Global.ACTIVITY_RESULT_TAKE_PHOTO && resultCode == Result.Ok)
            {
                // process image
                string id = null;
                Controls.PhotoData data = null;
                // Uses the first entry not yet marked done, which assumes a single capture is
                // outstanding at a time.
                foreach (var key in photoMap.Keys)
                {
                    var photoData = photoMap[key];
                    if (!photoData.isDone)
                    {
                        id = key;
                        data = photoData;
                        break;
                    }
                }

                try
                {
                    // Short-circuit evaluation means data is dereferenced only when an id was
                    // found. A missing id, token or path goes to the IOException handler, which
                    // sends a blank reply.
                    if ((id == null) || (data.mPhotoAuthenticationToken == null) || (data.mCurrentPhotoPath == null))
                    {
                        throw new Java.IO.IOException();
                    }

                    // The orientation is read before the temp file is deleted below, since it
                    // comes from the saved file.
                    int orientation = Utilities.GetImageOrientation(this, data.mCurrentPhotoPath);

                    Bitmap processedBitmap;
                    Bitmap bitmap = null;

                    // The bitmap is decoded first and the temp file deleted afterwards, so the
                    // captured image does not stay in the cache.
                    bitmap = Android.Provider.MediaStore.Images.Media.GetBitmap(MainActivity.context.ContentResolver, Android.Net.Uri.Parse(data.mCurrentPhotoPath));
                    Java.IO.File file = new
                    Java.IO.File(Android.Net.Uri.Parse(data.mCurrentPhotoPath).Path);
                    file.Delete();

                    // Fix rotate image
                    if (orientation > 0)
                    {
                        Matrix matrix = new Matrix();
                        matrix.PostRotate(orientation);
                        processedBitmap = Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
                    }
                    else
                    {
                        processedBitmap = bitmap;
                    }

                    // Resize image
                    if (processedBitmap.Width > processedBitmap.Height)
                    {
                        processedBitmap = Bitmap.CreateScaledBitmap(processedBitmap, (int)(1024 * ((float)processedBitmap.Width / (float)processedBitmap.Height)), 1024, false);
                    }
                    else
                    {
                        processedBitmap = Bitmap.CreateScaledBitmap(processedBitmap, 1024, (int)(1024 * ((float)processedBitmap.Height / (float)processedBitmap.Width)), false);
                    }

                    // Encode image to base64 string
                    MemoryStream byteArrayOutputStream = new MemoryStream();
                    // The image is encoded at JPEG quality 100 and sent as a base64 string in the
                    // TakeScriptPhoto reply.
                    processedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 100, byteArrayOutputStream);
                    string imageString = System.Convert.ToBase64String(byteArrayOutputStream.ToArray());

                    PostActionToWebView("TakeScriptPhoto", imageString, null);

                    System.GC.Collect();

                }
                catch (Java.IO.IOException e)
                {
                    e.PrintStackTrace();
                    layoutScreen.ShowAlertDialog("Snap-n-Send Error", "Failed to read file.", "OK");

                    // Send blank data
                    PostActionToWebView("TakeScriptPhoto", string.Empty, null);
                }
                catch (Java.Lang.OutOfMemoryError e)
                {
                    e.PrintStackTrace();
                    layoutScreen.ShowAlertDialog("Snap-n-Send Error", "Out of memory or photo too large.", "OK");

                    // Send blank data
                    PostActionToWebView("TakeScriptPhoto", string.Empty, null);
                }
                catch (Java.Lang.NullPointerException e)
                {
                    e.PrintStackTrace();
                    layoutScreen.ShowAlertDialog("Snap-n-Send Error", "Failed to save photo.", "OK");

                    // Send blank data
                    PostActionToWebView("TakeScriptPhoto", string.Empty, null);
                }

                // The photo is marked done whether processing succeeded or failed, so the next
                // capture will not pick it up again.
                if (data != null)
                {
                    data.isDone = true;
                }

                cameraIntent = null;
                mIsCameraOpen = false;
            }
            else if (requestCode == Core.Constants.Global.ACTIVITY_RESULT_TAKE_PHOTO)
            {
                // A cancelled or failed capture marks the oldest pending photo as done and sends a
                // blank reply, so the page stops waiting.
                foreach (var key in photoMap.Keys)
                {
                    var photoData = photoMap[key];
                    if (!photoData.isDone)
                    {
                        photoData.isDone = true;
                        break;
                    }
                }

                PostActionToWebView("TakeScriptPhoto", string.Empty, null);
                cameraIntent = null;
                mIsCameraOpen = false;
            }

            // Only a successful return from the tour video forces portrait orientation.
            if (resultCode == Result.Ok && requestCode == Core.Constants.Global.ACTIVITY_RESULT_CODE_TOUR)
            {
                this.RequestedOrientation = ScreenOrientation.Portrait;
            }

            if (requestCode == Core.Constants.Global.IGNORE_BATTERY_OPTIMIZATION_CODE)
            {
                // On success, the alarm saved before the prompt is applied according to alarmType,
                // and both fields are cleared before saving. Other alarm types leave the fields as
                // they are. On refusal, alarms matching the type are disabled or deleted, the
                // fields are cleared and a toast is shown.
                if (resultCode == Result.Ok)
                {
                    if (!Core.Constants.Global.AppStateSettings.alarmSettings.Equals(""))
                    {
                        string value = Core.Constants.Global.AppStateSettings.alarmSettings;
                        if (Core.Constants.Global.AppStateSettings.alarmType.Equals("TakeMyMeds_SaveNotification", StringComparison.OrdinalIgnoreCase))
                        {
                            Core.Constants.Global.AppStateSettings.alarmSettings = "";
                            Core.Constants.Global.AppStateSettings.alarmType = "";
                            TakeMyMedItem model = JsonConvert.DeserializeObject<TakeMyMedItem>(value);
                            TakeMyMeds.TakeMyMeds_SaveNotification(this, model);
                        }
                        else if (Core.Constants.Global.AppStateSettings.alarmType.Equals("saveSleepDiaryNotification", StringComparison.OrdinalIgnoreCase))
                        {
                            Core.Constants.Global.AppStateSettings.alarmSettings = "";
                            Core.Constants.Global.AppStateSettings.alarmType = "";
                            SleepDiaryAlarm.SaveSleepDiaryNotification(this, value);
                        }
                    }
                }
                else
                {
                    // Check if it is disable all alarms
                    if (Core.Constants.Global.AppStateSettings.alarmType.Equals("disableAllTypeAlarms", StringComparison.OrdinalIgnoreCase))
                    {
                        TakeMyMeds.TakeMyMeds_DisableAllNotifications(this);
                        SleepDiaryAlarm.DeleteAllSleepDiaryNotifications(this);
                    }
                    else if (Core.Constants.Global.AppStateSettings.alarmType.Equals("TakeMyMeds_SaveNotification", StringComparison.OrdinalIgnoreCase) ||
                        Core.Constants.Global.AppStateSettings.alarmType.Equals("TakeMyMeds_RetrieveData", StringComparison.OrdinalIgnoreCase))
                    {
                        TakeMyMeds.TakeMyMeds_DisableAllNotifications(this);

                        // Reload page to update data
                        TakeMyMeds.TakeMyMeds_ReloadPage(this);
                    }
                    else if (Core.Constants.Global.AppStateSettings.alarmType.Equals("saveSleepDiaryNotification", StringComparison.OrdinalIgnoreCase))
                    {
                        // Reload page to update data
                        SleepDiaryAlarm.DisableAllSleepDiaryNotificationsWithPageReload(this, Core.Constants.Global.AppStateSettings.alarmSettings);
                    }
                    Core.Constants.Global.AppStateSettings.alarmSettings = "";
                    Core.Constants.Global.AppStateSettings.alarmType = "";
                    Toast.MakeText(context, "All alarms are disabled", ToastLength.Short).Show();
                }
            }

            if (requestCode == Core.Constants.Global.ACTIVITY_RESULT_TURN_ON_NOTIFICATION)
            {
                // The settings screen returns no useful result code, so the current notification
                // state is read again and reported.
                var didAllowNotification = NotificationManagerCompat.From(this).AreNotificationsEnabled();

                PostNotificationToWebView("NotificationStatus", new
                {
                    isNotificationEnable = didAllowNotification
                });
            }

            if (requestCode == 124) // SelectFile
            {
                if (resultCode == Result.Ok)
                {
                    // When the result has no data URI, for example after a camera capture, the
                    // prepared FileUploadURI is returned. Any result other than Ok returns null,
                    // and the callback is dropped afterwards in both cases.
                    this.FileUploadCallback.OnReceiveValue(new Android.Net.Uri[] { (intent?.Data ?? FileUploadURI) });
                }
                else
                {
                    this.FileUploadCallback.OnReceiveValue(null);
                }
                this.FileUploadCallback = null;
            }
        }

        /// <summary>
        /// Sends a reply only when a request with this name is pending. Replies nobody asked for
        /// are dropped silently, and the pending id is removed after sending, so there is one reply
        /// per request. The id is added to options, so caller options must not already contain "id"
        /// or Add throws. The message targets RELEASE_HOST_ADDRESS as its origin.
        /// </summary>
        public void PostActionToWebView<T>(string name, T value, Dictionary<string, object> options = null)
        {
            if (!pendingActionIds.TryGetValue(name, out string actionId))
            {
                return;
            }

            if (options == null)
            {
                options = new Dictionary<string, object>();
            }
            options.Add("id", actionId);

            var responseToWebView = "window.postMessage(" + ConvertObject.ConvertToActionWebView(name, value, options) + ",'" + AppConfiguration.RELEASE_HOST_ADDRESS + "');";

            debugLog.Warn("Response data", name);

            // Post message to webview
            WrapperWebView.EvaluateJavascript(responseToWebView);

            pendingActionIds.Remove(name);
        }

        public void PostNotificationToWebView<T>(string kind, T value, Dictionary<string, object> options = null)
        {
            // isQueue tells the page whether the notification was sent before notifications were
            // ready.
            var obj = new { kind = kind, value = value, isQueue = !global::JalnoTec.Core.Constants.Global.APP_NOTIFICATION_READY };

            // Notification list to keep
            var keeplist = new[] { "EScriptNotification", "Message", "TakeMyMed", "SleepDiary", "KeyboardAction", "UpdateLocation", "ResetPassword" };

            // If the message is not push notification type, we save it in the old format
            string responseToWebView = "window.postMessage(" + ConvertObject.ConvertToActionWebView("NativeNotification", obj, null) + ",'{Host}');";
            // For listed kinds sent offline before readiness, the postMessage call is replaced by
            // a global variable assignment. For example "Message" becomes Message={"value":42}; so
            // the page can read the value once it loads.
            if (keeplist.Contains(kind) && !StateSettings.IsConnectedInternet && !Core.Constants.Global.APP_NOTIFICATION_READY)
            {
                responseToWebView = kind + "=" + JsonConvert.SerializeObject(value) + ";";
            }

            // Push token updates skip the queue and are sent at once with the current host.
            if (kind == "UpdatePushServiceToken")
            {
                responseToWebView = responseToWebView.Replace("{Host}", AppConfiguration.RELEASE_HOST_ADDRESS);
                WrapperWebView.EvaluateJavascript(responseToWebView);
                return;
            }

            // Check if app notification is ready or not
            if (!Core.Constants.Global.APP_NOTIFICATION_READY && !"BackAction".Equals(kind, StringComparison.OrdinalIgnoreCase))
            {
                StateSettings.QueueNotification.Add(new Core.Models.ActionModel
                {
                    Status = keeplist.Contains(kind),
                    ActionJs = responseToWebView
                });

                // To optimize removing unuse result, we will exucute not only checking notification but also checking app is ready or not.
                if (Core.Constants.Global.AppStateSettings.APP_IS_READY)
                {
                    ExecuteQueueAction();
                }
                return;
            }

            responseToWebView = responseToWebView.Replace("{Host}", AppConfiguration.RELEASE_HOST_ADDRESS);

            // Post message to webview
            WrapperWebView.EvaluateJavascript(responseToWebView);

        }

        /// <summary>
        /// Flushes queued notifications in order. Before notification readiness only kept items are
        /// sent, and the remaining ones stay queued. After readiness everything is sent and the
        /// queue emptied. Each send is followed by a 500 ms sleep on the calling thread, so four
        /// items block for about two seconds.
        /// </summary>
        private void ExecuteQueueAction()
        {
            var queueList = StateSettings.QueueNotification;

            if (!Core.Constants.Global.APP_NOTIFICATION_READY)
            {
                // Execute only data should be sent to webview if app is ready and notification is ready
                queueList = queueList.Where(x => x.Status).ToList();
            }

            foreach (var item in queueList)
            {
                // The host placeholder is filled in at send time, so queued items use the address
                // that is current when they are flushed.
                PostNotificationToWebView(item.ActionJs.Replace("{Host}", AppConfiguration.RELEASE_HOST_ADDRESS));

                Java.Lang.Thread.Sleep(500);
            }

            // Remove only succeed action
            if (queueList.Count < StateSettings.QueueNotification.Count)
            {
                StateSettings.QueueNotification = StateSettings.QueueNotification.Where(x => !x.Status).ToList();
                return;
            }
            StateSettings.QueueNotification.Clear();
        }

        /// <summary>
        /// Each change is pushed onto the stack, but the stack is only processed once the app is
        /// ready; until then changes build up.
        /// </summary>
        public void PostOfflineNotificationToWebView(bool value)
        {
            StateSettings.OfflineNotificationStack.Push(value);
            if (Core.Constants.Global.AppStateSettings.APP_IS_READY)
            {
                ExecuteOfflineNotificationToWebView();
            }
        }

        /// <summary>
        /// Only the newest entry is popped. True posts DEVICE_GOES_OFFLINE directly, without the
        /// notification queue, and leaves older entries in place. False empties the whole stack and
        /// posts nothing, so a push of true followed by false sends no offline message.
        /// </summary>
        public void ExecuteOfflineNotificationToWebView()
        {
            debugLog.Info("", string.Format("OfflineNotificationStack.Count: {0}", StateSettings.OfflineNotificationStack.Count));
            if (StateSettings.OfflineNotificationStack.Count > 0)
            {
                var value = StateSettings.OfflineNotificationStack.Pop();
                if (value)
                {
                    lastOfflineStatus = true;
                    var obj = new { kind = "DEVICE_GOES_OFFLINE", value = value };
                    string responseToWebView = "window.postMessage(" + ConvertObject.ConvertToActionWebView("NativeNotification", obj, null) + ",'" + AppConfiguration.RELEASE_HOST_ADDRESS + "');";

                    debugLog.DebugLog("action: " + responseToWebView, false);

                    // Post message to webview
                    WrapperWebView.EvaluateJavascript(responseToWebView);
                }
                else
                {
                    StateSettings.OfflineNotificationStack.Clear();
                }
            }
        }

        /// <summary>
        /// Evaluates a prepared script string directly; null or empty input does nothing.
        /// </summary>
        public void PostNotificationToWebView(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            WrapperWebView.EvaluateJavascript(value);
        }

        internal void CloseSpinnerDialog()
        {
            if (dialog != null)
            {
                dialog.Dismiss();
            }
        }

        public KeyguardManager keyguardManager;

        public Dialog dialog;

        /// <summary>
        /// The capture intent waiting for a permission answer. The permission callbacks launch it,
        /// and the denial and result paths reset it to null.
        /// </summary>
        public Android.Content.Intent cameraIntent;
        
        private bool mIsCameraOpen;
        private NetworkStatusBroadcastReceiver networkStatusReceiver;
        private EventHandler<string> configStatusHandler;

        public bool IsOpenMessageFromLockScreen = false;

        private DebuggerLog debugLog;

        private bool restartTimersUponGettingActive;

        private MessageService messageService;

        private bool isUpgradedFromVersion5;

        private const int POST_NOTIFICATION_REQUEST_CODE = 1001;

        private const int READ_MEDIA_IMAGES_REQUEST_CODE = 1002;

        /// <summary>
        /// Web file chooser callback; while it is set, camera and permission results are routed to
        /// it through request code 124 instead of the script photo pipeline.
        /// </summary>
        public IValueCallback FileUploadCallback;

        public Android.Net.Uri FileUploadURI;

        /// <summary>
        /// Photo id to capture state. Entries are marked done rather than removed, and the map is
        /// cleared only when a permission is denied while a photo is still pending.
        /// </summary>
        private Dictionary<string, Controls.PhotoData> photoMap = new Dictionary<string, Controls.PhotoData>();

        /// <summary>
        /// Static, so a script stored by ToggleGPS is kept until a permission answer or a global
        /// rejection runs it.
        /// </summary>
        private static string scriptRunAfter = string.Empty;
        
        /// <summary>
        /// Static map from action name to the id of its pending request. It is filled by
        /// CustomAction and emptied entry by entry as PostActionToWebView replies.
        /// </summary>
        private static Dictionary<string, string> pendingActionIds = new Dictionary<string, string>();
        
        private bool lastOfflineStatus = false;

        /// <summary>
        /// Only a real change from the last known state is acted on. Coming back online after being
        /// marked offline triggers a reload: the website from the remote base if the app never
        /// became ready, otherwise a layout rebuild. Every other change only updates the flag and
        /// pushes the offline state to the page, so going offline pushes true.
        /// </summary>
        private void OnNetworkStatusChanged(object sender, EventArgs e)
        {
            bool isCurrentlyConnected = this.IsOnline();

            if (StateSettings.IsConnectedInternet != isCurrentlyConnected)
            {
                // If network reconnection, the offline notifications will not be executed if there is only one or no push received at mobile side
                // So need to reload the website to get latest status
                if (isCurrentlyConnected && lastOfflineStatus)
                {
                    StateSettings.IsConnectedInternet = isCurrentlyConnected;
                    lastOfflineStatus = !StateSettings.IsConnectedInternet;

                    // auto login still arrived in offline mode   
                    if (!Core.Constants.Global.AppStateSettings.APP_IS_READY)
                    {
                        AppConfiguration.RELEASE_HOST_ADDRESS = AppConfiguration.RELEASE_HOST_BASE_ADDRESS;
                        webViewScreen.LoadWebsite();
                    }
                    else
                    {
                        this.InitGlobalLayout(true);
                    }

                    return;
                }

                StateSettings.IsConnectedInternet = isCurrentlyConnected;

                // Send notification to bull/host screen to go offline
                this.PostOfflineNotificationToWebView(!isCurrentlyConnected);
            }
        }

        public bool IsOnline()
        {
            NetworkInfo networkInfo = ((ConnectivityManager)this.GetSystemService(ConnectivityService)).ActiveNetworkInfo;
            // Returns false when there is no active network, because ActiveNetworkInfo is then
            // null.
            return networkInfo?.IsConnected ?? false;
        }

        /// <summary>
        /// Receives the Firebase token requested by SaveLoginCredentials or
        /// RegisterForPushNotifications. On success the token is stored globally and sent to the
        /// page; a failed request changes nothing.
        /// </summary>
        public void OnComplete(Task task)
        {
            if (task.IsSuccessful)
            {
                Core.Constants.Global.AppStateSettings.C2DM_DEVICE_TOKEN = task.Result.ToString();

                webViewScreen.PersistPushNotificationTokenToWebView();
            }
        }

        // <inappreview>
        private bool forceReturnInAppReview = false;
        private IReviewManager reviewManager;

        /// <summary>
        /// A successful review request records the popup time and launches the review flow. A
        /// failed request falls back to the store page.
        /// </summary>
        public void OnComplete(XamarinTask task)
        {
            // RequestReviewFlow seems to return some invalid code intermittently which triggers OnComplete even though it is not yet complete
            if (forceReturnInAppReview) { return; }

            if (task.IsSuccessful)
            {
                UpdateLastPopupShownTimestamp();

                forceReturnInAppReview = true;
                ReviewInfo reviewInfo = (ReviewInfo)task.GetResult(Java.Lang.Class.FromType(typeof(ReviewInfo)));
                reviewManager.LaunchReviewFlow(this, reviewInfo).AddOnCompleteListener(this);
            }
            else
            {
                OpenGooglePlay();
            }
        }

        /// <summary>
        /// Opens the store listing for the package of the static context. Without a market app, the
        /// error is logged and a toast is shown.
        /// </summary>
        private void OpenGooglePlay()
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse("market://details?id=" + MainActivity.context.PackageName);
            Intent goToMarket = new Intent(Intent.ActionView, uri);
            try
            {
                this.StartActivity(goToMarket);
            }
            catch (ActivityNotFoundException e)
            {
                debugLog.Error("Exception", e.Message);
                Toast.MakeText(MainActivity.context, "Couldn't launch the market", ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// The guard is reset and a fresh manager created for each request, so a later RateApp can
        /// run the full flow again.
        /// </summary>
        private void RequestInAppReview()
        {
            forceReturnInAppReview = false;
            reviewManager = ReviewManagerFactory.Create(this);
            reviewManager.RequestReviewFlow().AddOnCompleteListener(this);
        }

        private bool HasInAppReviewPopupBeenShownRecently()
        {
            // A stored value of 0 means no popup was ever recorded. The threshold check itself is
            // done by DateTimeUtil.
            var ticks = Preferences.GetInstance(this).LoadLongPreference("LastPopupShownTimestampKey");
            if (ticks == 0) { return false; }

            return DateTimeUtil.IsWithinDateThreshold(ticks);
        }

        private void UpdateLastPopupShownTimestamp()
        {
            // Stored as local-time ticks, in 100-nanosecond units since year 1, which is the
            // format the check above reads back.
            Preferences.GetInstance(this).SaveLongPreference("LastPopupShownTimestampKey", DateTime.Now.Ticks);
        }
        // </inappreview>

        private bool IsSupportCustomTabs()
        {
            // Custom tabs count as supported when Chrome is installed, enabled and its major
            // version is at least 42. A version name of "120.0.6099.43" gives 120 and passes. If
            // Chrome is not installed, the lookup throws NameNotFoundException and the result is
            // false.
            var pm = PackageManager;
            try
            {
                string version = pm.GetPackageInfo("com.android.chrome", PackageInfoFlags.Activities).VersionName;
                var major = Int32.Parse(version.Split('.')[0]);
                var app = pm.GetApplicationInfo("com.android.chrome", 0);
                return major >= 42 && app.Enabled;
            }
            catch (PackageManager.NameNotFoundException e)
            {
                // If Chrome is not installed, can't use custom tabs
                return false;
            }
        }
    }
}
