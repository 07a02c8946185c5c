/*
 * Builds and maintains the main activity's view hierarchy and screen behaviour, working on state
 * held in MainActivity (GlobalWrapperLayout, flMain, WrapperWebView, genericAlertDialog) and in
 * static settings classes. InitializeLayout comes first: it sets the content view, creates the
 * wrapper that later video views are added to, and records the screen size that
 * InitializeDashboardControls reads. A layout listener tracks the soft keyboard and posts changes
 * to the web view. Other methods apply white-label styling, size the side menu and tablet logo,
 * open dialogs, and start or force-stop a floating video player through the shared
 * FloatingVideoView.forceStop flag.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Java.Lang;
using JalnoTec.Core;
using JalnoTec.Core.Constants;
using JalnoTec.Core.Settings;
using JalnoTec.Droid.Controls;
using JalnoTec.Droid.Contracts;
using JalnoTec.Droid.Services;
using JalnoTec.Droid.Settings;
using JalnoTec.Droid.Utils;
using System;
using System.Text.RegularExpressions;

using static JalnoTec.Core.Constants.Global;

namespace JalnoTec.Droid.Views
{
    public class LayoutScreen
    {
        MainActivity mainActivity; 

        /// <summary>
        /// Side menu widths in dp; GetSideMenuWidth multiplies them by display density to get
        /// pixels.
        /// </summary>
        private static readonly int sideMenuWidthLarge = 230; 
        private static int sideMenuWidthMedium = 180;

        public LayoutScreen(MainActivity mainActivity)
        {
            this.mainActivity = mainActivity;
        }

        /// <summary>
        /// Created on the first SetupTabletLogoImageView call and reused by later calls.
        /// </summary>
        private ImageView tabletLogoImageView;

        /// <summary>
        /// Last keyboard state reported to the web view, so a notification is sent only when the
        /// state changes.
        /// </summary>
        private bool isKeyboardOpen = false;

        #region Layout Controls
        /// <summary>
        /// Nests flMain inside a vertical LinearLayout inside the menu_view_details FrameLayout. It
        /// also stores the pixel size of the screen in AppStateSettings.
        /// </summary>
        public void InitializeLayout()
        {
            DisplayMetrics displayMetrics = new DisplayMetrics();
            mainActivity.WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
            AppStateSettings.SCREEN_WIDTH = displayMetrics.WidthPixels;
            AppStateSettings.SCREEN_HEIGHT = displayMetrics.HeightPixels;
            mainActivity.SetContentView(Resource.Layout.JalnoTecMainActivityWebLayout);
            mainActivity.GlobalWrapperLayout = mainActivity.FindViewById<FrameLayout>(Resource.Id.menu_view_details);
            mainActivity.GlobalWrapperLayout.SetBackgroundColor(Color.Rgb(197, 197, 197));
            SurfaceView surface = new SurfaceView(mainActivity);
            surface.LayoutParameters = new ViewGroup.LayoutParams(0, 0);
            mainActivity.GlobalWrapperLayout.AddView(surface);
            mainActivity.horizontalContainer = new LinearLayout(mainActivity);
            LinearLayout.LayoutParams hLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            mainActivity.horizontalContainer.LayoutParameters = hLayoutParams;
            mainActivity.horizontalContainer.Orientation = Orientation.Vertical;
            mainActivity.horizontalContainer.SetBackgroundColor(Color.Rgb(197, 197, 197));
            mainActivity.flMain = new RelativeLayout(mainActivity);
            mainActivity.flMain.SetBackgroundColor(Color.Rgb(197, 197, 197));
            // The content_frame id lets flMain be looked up by that resource id.
            mainActivity.flMain.Id = Resource.Id.content_frame;

            // Only API 21 gets the system-bar flag here; API 21 and later get it again, with the
            // status bar colour, in InitializeWhiteLabelAppearance.
            if (Build.VERSION.SdkInt == BuildVersionCodes.Lollipop)
            {
                mainActivity.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
            }
            
            mainActivity.horizontalContainer.AddView(mainActivity.flMain);

            mainActivity.GlobalWrapperLayout.AddView(mainActivity.horizontalContainer);

            // Runs on every layout pass. The keyboard counts as open when root height minus
            // wrapper height exceeds the stored baseline; e.g. root 1920, wrapper 1200, baseline
            // 150 gives 720 > 150, so it is open. With a baseline of zero or less nothing is
            // reported.
            mainActivity.GlobalWrapperLayout.ViewTreeObserver.GlobalLayout += (object sender, System.EventArgs args) =>
            {
                
                    if (StateSettings.ViewHeightDifferenceOrigin > 0)
                    {

                        var keyboardOpened = mainActivity.GlobalWrapperLayout.RootView.Height - mainActivity.GlobalWrapperLayout.Height > StateSettings.ViewHeightDifferenceOrigin;

                        // True exactly when the detected state differs from isKeyboardOpen, so
                        // repeated layouts in the same state post nothing.
                        if (keyboardOpened && !isKeyboardOpen || (!keyboardOpened && isKeyboardOpen))
                        {
                            this.isKeyboardOpen = keyboardOpened;
                            mainActivity.PostNotificationToWebView("KeyboardAction", new Wrapper<bool>(keyboardOpened));
                        }

                    }            
            };

            LinearLayout.LayoutParams fLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);
            mainActivity.flMain.LayoutParameters = fLayoutParams;

            // This only ever clears the flag; a wider screen leaves its value unchanged.
            if (displayMetrics.WidthPixels < 240)
            {
                Constants.IS_SCREEN_SIZE_SUPPORTED = false;
            }

        }

        /// <summary>
        /// The header height is 25 dp times Utilities.GetScale(true), converted to pixels, and its
        /// width is the SCREEN_WIDTH recorded by InitializeLayout.
        /// </summary>
        public void InitializeDashboardControls()
        {
            int dpHeightHLayoutParams = Utilities.DipsToPx((int)(25 * Utilities.GetScale(true)), mainActivity);
            RelativeLayout.LayoutParams hLayoutParams = new RelativeLayout.LayoutParams(AppStateSettings.SCREEN_WIDTH, dpHeightHLayoutParams);


            FrameLayout.LayoutParams logoLayoutParams = new FrameLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent);


            // Left margin is a fixed 10 dp; the top margin of 2 dp is scaled like the header
            // height.
            int logoLeftMargin = Utilities.DipsToPx(10, mainActivity);
            int logoTopMargin = Utilities.DipsToPx((int)(2 * Utilities.GetScale(true)), mainActivity);

            logoLayoutParams.LeftMargin = logoLeftMargin;
            logoLayoutParams.TopMargin = logoTopMargin;

            // Left aligned, vertically centered
            logoLayoutParams.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;



        }

        public void InitializeWhiteLabelAppearance()
        {
            string whiteLabelName = string.Empty;


            string strCompanyTypeValue = mainActivity.Resources.GetString(Resource.String.company_type);
            // For the two listed company types (case-insensitive) the name comes from runtime
            // state; otherwise it comes from the wlname resource. Both are lower-cased.
            if (strCompanyTypeValue.Equals("jalnotec", System.StringComparison.OrdinalIgnoreCase) || strCompanyTypeValue.Equals("zentevex", System.StringComparison.OrdinalIgnoreCase))
            {
                whiteLabelName = AppStateSettings.whiteLabelName.ToLower();

            }
            else {
                whiteLabelName = mainActivity.Resources.GetString(Resource.String.wlname).ToLower();
            }

            Settings.Preferences.GetInstance(Android.App.Application.Context).SaveStringPreference("whiteLabelName", whiteLabelName);

            // Offline without auto-login or online work, the built-in "jalnotec" appearance is
            // used, though the chosen name is already saved to preferences above.
            if (!StateSettings.IsConnectedInternet && !Settings.Preferences.GetInstance(mainActivity).LoadBooleanPreference("AutoLoginOn") && !StateSettings.onlineWork)
            {
                whiteLabelName = "jalnotec";
            }            
            

            var resId = mainActivity.Resources.GetIdentifier(mainActivity.Resources.GetString(Resource.String.app_icon), "drawable", mainActivity.PackageName);

            WhiteLabel whiteLabel = new WhiteLabel(mainActivity);
            // Loads the properties for the chosen name; StatusBarColor is read from this object
            // afterwards.
            whiteLabel.RetrieveWhiteLabelProperty(whiteLabelName,mainActivity.Resources.GetString(Resource.String.courier));
         
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // Posted to handlerTimerChecks with the current uptime, so it runs on that
                // handler's queue rather than inline. The status bar colour only takes effect with
                // TranslucentStatus cleared and DrawsSystemBarBackgrounds set, so those come
                // first.
                mainActivity.handlerTimerChecks.PostAtTime(() => {
                mainActivity.Window.ClearFlags(WindowManagerFlags.TranslucentStatus);
                mainActivity.Window.AddFlags(WindowManagerFlags.DrawsSystemBarBackgrounds);
                mainActivity.Window.SetStatusBarColor(whiteLabel.StatusBarColor);
                }, SystemClock.UptimeMillis());
            }
        }

        /// <summary>
        /// The parameter is a "|||"-separated list read by position: 0 URL, 2 action, 3 guid, 4 and
        /// 5 width and height, 6 mute, 7 full screen, 8 and 9 x and y, 10 size; field 1 is not
        /// read. Fewer than 11 fields cause an index exception, and non-numeric numbers make
        /// Integer.ParseInt throw.
        /// </summary>
        public void StartVideoPlayer(string strCustomActionParameter)
        {

            // The pipes are escaped because Regex.Split treats "|" as alternation.
            string[] paramArray = Regex.Split(strCustomActionParameter, "\\|\\|\\|");

            string strMediaURL = paramArray[0];
            string action = paramArray[2];
            string guid = paramArray[3];
            int optwidth = Integer.ParseInt(paramArray[4]);
            int optheight = Integer.ParseInt(paramArray[5]);
            string mute = paramArray[6];
            string fullScreen = paramArray[7];
            int x = Integer.ParseInt(paramArray[8]);
            int y = Integer.ParseInt(paramArray[9]);
            int size = Integer.ParseInt(paramArray[10]);
            // Shifts y by the web view's top margin so the frame is positioned in wrapper
            // coordinates; the cast requires the web view to carry RelativeLayout parameters.
            y += ((RelativeLayout.LayoutParams)mainActivity.WrapperWebView.LayoutParameters).TopMargin;

           

            // Once ForceCloseVideoPlayer has set forceStop, this method creates no player.
            if (!FloatingVideoView.forceStop)
            {
                FloatingVideoView view = new FloatingVideoView(mainActivity, strMediaURL, action, guid, mute, fullScreen, size);
                // ForceCloseVideoPlayer finds the player by this id.
                view.Id = Resource.Id.videoPlayerView;
                // Makes the page call updateFloatingVideoOnScroll on scroll; the page must define
                // jQuery's $ and that function.
                mainActivity.WrapperWebView.EvaluateJavascript("$(window).on('scroll', updateFloatingVideoOnScroll);");
                view.SetFrame(x, y, optwidth, optheight);
                mainActivity.GlobalWrapperLayout.AddView(view);
                view.PlayVideo();
            }

        }


        #endregion

        #region Refresh Menu Button
        void DoInvalidateOptionsMenu()
        {
            mainActivity.InvalidateOptionsMenu();

        }


        #endregion

        

        /// <summary>
        /// Copies RawWebsiteIntegration_ScreenLayout into PreviousScreenLayout; no views are
        /// changed.
        /// </summary>
        public void ScreenLayout()
        {
            AppStateSettings.PreviousScreenLayout = AppStateSettings.RawWebsiteIntegration_ScreenLayout;

        }

        /// <summary>
        /// The flag is set before the lookup so new StartVideoPlayer calls are blocked even when no
        /// player is shown. FindViewById returns only the first view with the id.
        /// </summary>
        public void ForceCloseVideoPlayer()
        {
            FloatingVideoView.forceStop = true;

            if (mainActivity.FindViewById(Resource.Id.videoPlayerView) != null)
            {
                ((FloatingVideoView)mainActivity.FindViewById(Resource.Id.videoPlayerView)).ForceStopPlayback();
            }
        }

        public void CompleteOnResume()
        {
            // When more the user re-focus on the webview when optin alert is displayed
            if (mainActivity.genericAlertDialog != null)
            {
                mainActivity.genericAlertDialog.Dismiss();
                mainActivity.genericAlertDialog = null;
            }

            bool.Parse(mainActivity.Resources.GetString(Resource.String.Location));

            // Location services restart only when GPS is enabled and the stored status is not the
            // globally rejected one (case-insensitive).
            if (mainActivity.isGPSEnabled &&
                !AppStateSettings.MyLocationStatus.Equals(LocationServices.LOCATIONSTATUS_REJECTEDGLOBALLY, System.StringComparison.OrdinalIgnoreCase))
            {
                LocationServices.InitiateLocationServices(mainActivity);
            }

            ForceCloseVideoPlayer();

        }

       

        /// <summary>
        /// Physical size is pixels divided by dpi on each axis, and the diagonal comes from
        /// Pythagoras. Example: 1200 by 1920 pixels at 213 dpi gives 5.63 and 9.01 inches, a
        /// diagonal of about 10.6, so it counts as a tablet.
        /// </summary>
        public bool CheckIsTablet()
        {
            bool isTablet = false;
            Display display = mainActivity.WindowManager.DefaultDisplay;
            DisplayMetrics mMetrics = new DisplayMetrics();
            display.GetMetrics(mMetrics);

            float widthInches = ((float)mMetrics.WidthPixels) / mMetrics.Xdpi;
            float heightInches = ((float)mMetrics.HeightPixels) / mMetrics.Ydpi;

            double diagonalInches = Java.Lang.Math.Sqrt(Java.Lang.Math.Pow(widthInches, 2) + Java.Lang.Math.Pow(heightInches, 2));
            if (diagonalInches >= 7)
            {
                isTablet = true;
            }
            return isTablet;
        }

        public int GetSideMenuWidth()
        {
            DisplayMetrics dm = mainActivity.Resources.DisplayMetrics;

            // Uses the large width only when 230 dp takes at most 27.5 percent of the screen width in
            // pixels. Example: on 2000 pixels at density 2 that is 23 percent, so it returns 230
            // times the density.
            if ((float)sideMenuWidthLarge * dm.Density / (float)dm.WidthPixels * 100 <= 27.5)
            {
                return (int)(sideMenuWidthLarge * dm.Density);
            }
            else
            {
                // Example: 1080 pixels at density 3 gives 690 / 1080, about 64 percent, so it
                // returns 180 times 3 = 540.
                return (int)(sideMenuWidthMedium * dm.Density);
            }
        }

        public void SetupTabletLogoImageView(Bitmap logo)
        {
            if (tabletLogoImageView == null)
            {
                tabletLogoImageView = new ImageView(mainActivity);
            }

            // Clears the previous image, so a null logo leaves an empty view.
            tabletLogoImageView.SetImageResource(Android.Resource.Color.Transparent);

            LinearLayout.LayoutParams layoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent);
            layoutParams.Gravity = GravityFlags.Bottom | GravityFlags.Left;
            layoutParams.Weight = 0;

            tabletLogoImageView.LayoutParameters = layoutParams;
            tabletLogoImageView.SetAdjustViewBounds(true);
            tabletLogoImageView.SetScaleType(ImageView.ScaleType.FitStart);

            // The logo is redrawn exactly side-menu wide with its aspect ratio kept; e.g. a 400 by
            // 100 logo with a 460-pixel menu becomes 460 by 115. The click listener is attached
            // only in this branch.
            if (logo != null)
            {
                var aspectRatio = (float)logo.Height / (float)logo.Width;

                Bitmap scaledLogo = Bitmap.CreateBitmap(GetSideMenuWidth(), (int)(GetSideMenuWidth() * aspectRatio), Bitmap.Config.Argb8888);
                Canvas canvas = new Canvas(scaledLogo);
                Paint paint = new Paint();
                paint.AntiAlias = true;
                paint.Dither = true;

                Matrix transformationMatrix = new Matrix();
                RectF rectSource = new RectF(0, 0, logo.Width, logo.Height);
                RectF rectDest = new RectF(0, 0, (float)GetSideMenuWidth(), (float)GetSideMenuWidth() * aspectRatio);
                // The destination has the same aspect ratio as the source, so ScaleToFit.Start
                // fills it exactly from the top-left.
                transformationMatrix.SetRectToRect(rectSource, rectDest, Android.Graphics.Matrix.ScaleToFit.Start);

                canvas.DrawBitmap(logo, transformationMatrix, paint);

                tabletLogoImageView.SetImageBitmap(scaledLogo);
                tabletLogoImageView.SetOnClickListener(new TabletLogoImageViewOnClick(mainActivity.WrapperWebView));
            }
        }

        public void ShowAlertDialog(string title, string message, string positiveButtonLabel)
        {
            // The dialog is stored in genericAlertDialog so CompleteOnResume can dismiss it. The
            // positive button is handled by DialogInterfaceListener.
            mainActivity.genericAlertDialog = new AlertDialog.Builder(this.mainActivity).SetPositiveButton(positiveButtonLabel, new DialogInterfaceListener(mainActivity)).SetMessage(message).SetCancelable(true).SetTitle(title).Show();
        }


        /// <summary>
        /// Matches the dialog click-handler signature; the choice ends the activity.
        /// </summary>
        public void YesExitDialog(object sender, DialogClickEventArgs e)
        {

            this.mainActivity.Finish();
        }

        /// <summary>
        /// Declining does nothing beyond the dialog's own dismissal.
        /// </summary>
        public void NoExitDialog(object sender, DialogClickEventArgs e)
        {

        }

    }
}
