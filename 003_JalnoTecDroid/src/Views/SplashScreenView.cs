/*
 * Builds and runs the app's launch screen. It picks a brand from the build's app name, the app
 * state and connectivity. It paints a brand-coloured frame holding a scaled logo, a "powered by"
 * badge and a loading bar, then posts that frame onto the activity's main layout.
 * GenerateSplashScreen sets WhiteLabelName, and InitializeSplashScreenFinalFrame then reads it for
 * the badge lookup; RemoveSplash later finds the same frame by its id and removes it. CheckRegion
 * settles the region from the build, the saved state or the device country, or by showing a
 * slide-up picker, and then calls InitAppSetting. FullScreenErrorMessage replaces the global
 * layout with a logo plus either an error text or a blocking update dialog.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Core.Content;
using static JalnoTec.Core.Constants.Global;
using JalnoTec.Core.Settings;
using JalnoTec.Core.Supports;
using JalnoTec.Droid.Listeners;
using JalnoTec.Droid.Services;
using JalnoTec.Droid.Settings;
using JalnoTec.Droid.Utils;
using Region = JalnoTec.Core.Supports.Region;

namespace JalnoTec.Droid.Views
{
    /// <summary>
    /// Keeps no state of its own beyond the brand it last chose; every view, resource and handler
    /// it touches belongs to the MainActivity given at construction.
    /// </summary>
    public class SplashScreenView
    {
        /// <summary>
        /// The activity whose views, resources and handler every method here uses; it is set once
        /// in the constructor.
        /// </summary>
        private MainActivity mainActivity;
        /// <summary>
        /// Lower-case brand key written by GenerateSplashScreen and read again by
        /// InitializeSplashScreenFinalFrame for the badge lookup; it is null until
        /// GenerateSplashScreen has run.
        /// </summary>
        private string WhiteLabelName { get; set; }

        public SplashScreenView(MainActivity mainActivity)
        {
            this.mainActivity = mainActivity;
        }

        /// <summary>
        /// Resolves the brand, sets the background colour of flSplashScreenFinalFrame as a side
        /// effect, and returns a drawable of the brand logo fitted into a bitmap 78% of the screen
        /// wide and the full screen high. wlColor receives the loading-bar tint. Because it writes
        /// to flSplashScreenFinalFrame, that frame must already exist, so
        /// InitializeSplashScreenFinalFrame creates it before calling here.
        /// </summary>
        private BitmapDrawable GenerateSplashScreen(out Color wlColor)
        {
            // Screen size comes from the app state, so it must be stored before this runs; both
            // values size the target bitmap below.
            int screenWidth = AppStateSettings.SCREEN_WIDTH;
            int screenHeight = AppStateSettings.SCREEN_HEIGHT;

            // AntiAlias and FilterBitmap smooth the logo edges when the matrix scales the source
            // up or down.
            var paint = new Paint();
            paint.AntiAlias = true;
            paint.FilterBitmap = true;

            // The build's app_name string decides which brand source applies in the branches
            // below.
            var appName = mainActivity.Resources.GetString(JalnoTec.Droid.Resource.String.app_name);
            // The brand is chosen in three ways. The jalnotec build takes it from the app state.
            // The zentevex build takes it from the app state and falls back to the pharmacy brand
            // resource when that is empty. Every other build uses only the pharmacy brand
            // resource.
            if (appName.Equals("jalnotec", StringComparison.OrdinalIgnoreCase))
            {
                // For the jalnotec build, whiteLabelName must already be set, because ToLower on a
                // null value throws.
                WhiteLabelName = AppStateSettings.whiteLabelName.ToLower();
            }
            else if (appName.Equals("zentevex", StringComparison.OrdinalIgnoreCase))
            {
                // A null or empty app-state value falls back to the brand resource; either way the
                // result is lower-cased to match the lower-case case labels of the switch below.
                WhiteLabelName = string.IsNullOrEmpty(AppStateSettings.whiteLabelName) ? mainActivity.Resources.GetString(JalnoTec.Droid.Resource.String.app_pharmacy_brand).ToLower() : AppStateSettings.whiteLabelName.ToLower();
            }
            else
            {
                WhiteLabelName = mainActivity.Resources.GetString(JalnoTec.Droid.Resource.String.app_pharmacy_brand).ToLower();
            }

            // A device that is offline, has no auto-login and is not in online-work mode shows the
            // generic jalnotec look. The gallenia and zentemex brands keep their own branding even
            // when offline.
            if (!StateSettings.IsConnectedInternet
                && !Preferences.GetInstance(mainActivity).LoadBooleanPreference("AutoLoginOn")
                && !StateSettings.onlineWork
                && !WhiteLabelName.Equals("gallenia", StringComparison.OrdinalIgnoreCase)
                && !WhiteLabelName.Equals("zentemex", StringComparison.OrdinalIgnoreCase))
            {
                // This overwrite happens before the switch and before the badge lookup, so the
                // generic look decides both the background and the badge.
                WhiteLabelName = "jalnotec";
            }

            // splashBrandName names the logo drawable. It starts equal to the brand, and only the
            // default case below replaces it, so a known brand looks up its own logo.
            var splashBrandName = WhiteLabelName ?? "";

            // White is the default colour for the loading bar. Only melvenor, zentemex and gallenia
            // override it, because their background is light or needs a brand accent.
            wlColor = Color.White;

            // Matching is on the exact lower-case string, so any value without a case label falls
            // to the default. Several labels share the background_nzd colour.
            switch (WhiteLabelName)
            {
                case "alliance":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_alliance)));
                    break;
                case "blooms":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_blooms)));
                    break;
                case "melvenor":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(Color.White);
                    wlColor = new Color(ContextCompat.GetColor(mainActivity, Resource.Color.orange_color));
                    break;
                case "alnonix":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_alnonix)));
                    break;
                case "evvodex":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_evvodex)));
                    break;
                case "fendalor":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_fendalor)));
                    break;
                case "welvavio":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_welvavio)));
                    break;
                case "quality":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_quality)));
                    break;
                case "friendly":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_friendly)));
                    break;
                case "united":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_united)));
                    break;
                case "calvavo":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_calvavo)));
                    break;
                case "selralix":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_selralix)));
                    break;
                case "ixroria":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_ixroria)));
                    break;
                case "dranevio":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_dranevio)));
                    break;
                case "callerex":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_callerex)));
                    break;
                case "wizard":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_wizard)));
                    break;
                case "welviza":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_welviza)));
                    break;
                case "oblania":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_oblania)));
                    break;
                case "zentemex":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_nzd)));
                    // This tint is parsed from a fixed hex string, not read from a colour resource
                    // like the other tints.
                    wlColor = Color.ParseColor("#069b4f");
                    break;
                case "galremex":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_galremex)));
                    break;
                case "guardian":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_guardian)));
                    break;
                case "gallenia":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_nzd)));
                    wlColor = new Color(ContextCompat.GetColor(mainActivity, Resource.Color.orange_color));
                    break;
                case "dalrabex":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_dalrabex)));
                    break;
                case "eltetec":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_eltetec)));
                    break;
                case "dalrorix":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_dalrorix)));
                    break;
                case "peak":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_peak)));
                    break;
                case "solnovex":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_solnovex)));
                    break;
                case "soltario":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_soltario)));
                    break;
                case "zentevex":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_nzd)));
                    break;
                case "life":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_life)));
                    break;
                case "solnotra":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_solnotra)));
                    break;
                case "alive":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_alive)));
                    break;
                case "selredor":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_selredor)));
                    break;
                case "star":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_star)));
                    break;
                case "ixdanor":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_ixdanor)));
                    break;
                case "zenvino":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_zenvino)));
                    break;
                case "national":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_nzd)));
                    break;
                case "advantage":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_nzd)));
                    break;
                case "seldeto":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_seldeto)));
                    break;
                case "vitality":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_nzd)));
                    break;
                case "quavono":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_nzd)));
                    break;
                case "zalsanix":
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_nzd)));
                    break;
                default:
                    // Only the resource lookup name is reset here; WhiteLabelName keeps the
                    // unknown value. That unknown value is still used for the "poweredbyjalnotec_"
                    // lookup in InitializeSplashScreenFinalFrame.
                    splashBrandName = "jalnotec";
                    // The jalnotec background is the fallback for every brand without a case
                    // label.
                    mainActivity.flSplashScreenFinalFrame.SetBackgroundColor(new Color(ContextCompat.GetColor(mainActivity, Resource.Color.background_jalnotec)));
                    break;
            }

            // GetIdentifier returns 0 when no drawable has this name. Unknown brands fall back to
            // the jalnotec image, so the splash always has a logo to draw.
            var splashDrawableId = mainActivity.Resources.GetIdentifier(splashBrandName + "_splash_screen_loading", "drawable", mainActivity.PackageName);
            if (splashDrawableId == 0)
            {
                splashDrawableId = mainActivity.Resources.GetIdentifier("jalnotec_splash_screen_loading", "drawable", mainActivity.PackageName);
            }
            // The cast assumes the resolved drawable is a bitmap image; the source bitmap is only
            // read here, and drawing goes into a new bitmap.
            Bitmap srcBitmap = ((BitmapDrawable)ContextCompat.GetDrawable(mainActivity, splashDrawableId)).Bitmap;
            // Example: on a 1080x2340 screen the target is (int)(1080*0.78) = 842 by 2340 pixels;
            // ARGB keeps the area outside the logo transparent, so the frame colour shows through.
            Bitmap bitmap = Bitmap.CreateBitmap((int)(screenWidth * 0.78), screenHeight, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(bitmap);
            Matrix matrix = new Matrix();

            // The mapping treats the image as starting at y 50, so the fit is worked out on the
            // part below that line. ScaleToFit.Center then scales uniformly and centres it. For a
            // 600x850 source the rectangle is 600x800, and on an 842x2340 target the scale is
            // min(842/600, 2340/800) = 1.403, giving about 842x1123. The top 50 pixels are still
            // drawn with the same transform, just above the fitted area.
            matrix.SetRectToRect(new RectF(0, 50, srcBitmap.Width, srcBitmap.Height), new RectF(0, 0, (int)(screenWidth * 0.78), screenHeight), Matrix.ScaleToFit.Center);
            canvas.DrawBitmap(srcBitmap, matrix, paint);

            // Passing the activity Resources gives the drawable the device's display density.
            return new BitmapDrawable(mainActivity.Resources, bitmap);
        }

        /// <summary>
        /// Returns the system navigation bar height in pixels from the platform dimen resource, or
        /// 0 when GetIdentifier finds no such resource. The caller subtracts it from the badge
        /// margin so the badge sits higher.
        /// </summary>
        private int GetNavigationBarHeight()
        {
            var resourceId = mainActivity.Resources.GetIdentifier("navigation_bar_height", "dimen", "android");
            if (resourceId > 0)
            {
                return mainActivity.Resources.GetDimensionPixelSize(resourceId);
            }
            return 0;
        }

        /// <summary>
        /// Scales the bitmap by newWidth divided by its width. When keepAspectRatio is true, the
        /// height uses the same factor, so the aspect ratio is kept and newHeight is ignored. When
        /// keepAspectRatio is false, each axis scales on its own. For example, resizing 200x100 to
        /// 100 wide with keepAspectRatio set gives 100x50.
        /// </summary>
        public static Bitmap ResizedBitmap(Bitmap bm, int newWidth, int newHeight, bool keepAspectRatio = true)
        {
            var width = bm.Width;
            var height = bm.Height;
            var scaleX = (float)newWidth / width;
            var scaleY = (float)newHeight / height;
            var matrix = new Matrix();
            // PostScale on a fresh identity matrix only sets the scale; passing keepAspectRatio
            // true reuses scaleX for Y.
            matrix.PostScale(scaleX, keepAspectRatio ? scaleX : scaleY);
            // The final false turns off filtering, so scaled pixels are not smoothed.
            return Bitmap.CreateBitmap(bm, 0, 0, width, height, matrix, false);
        }

        /// <summary>
        /// Builds the splash frame, stores it on the activity and posts it onto flMain. The frame
        /// is created before GenerateSplashScreen runs because that method sets the frame's
        /// background. The logo is generated before the badge lookup because the lookup reads the
        /// WhiteLabelName the logo step sets.
        /// </summary>
        public void InitializeSplashScreenFinalFrame()
        {
            mainActivity.flSplashScreenFinalFrame = new FrameLayout(mainActivity);
            // This fixed id is how RemoveSplash finds the frame inside flMain later.
            mainActivity.flSplashScreenFinalFrame.Id = Resource.Id.fl_splashscreen_final_frame;
            var splashscreenFinalFrameFrameLayoutParams = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
            splashscreenFinalFrameFrameLayoutParams.AlignWithParent = true;
            mainActivity.flSplashScreenFinalFrame.LayoutParameters = splashscreenFinalFrameFrameLayoutParams;

            var logoFrameLayoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent, GravityFlags.Center);
            var imageView = new ImageView(mainActivity);
            // The generated logo is set as the background, so it is stretched to the view's bounds
            // rather than scaled as image content; the out value carries the tint for the bar
            // below.
            imageView.Background = GenerateSplashScreen(out var wlColor);
            imageView.LayoutParameters = logoFrameLayoutParams;
            imageView.SetAdjustViewBounds(false);

            var progressBarLayoutParams = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.MatchParent, FrameLayout.LayoutParams.WrapContent, GravityFlags.Bottom | GravityFlags.CenterHorizontal);
            var progressBar = new ProgressBar(mainActivity, null, Android.Resource.Attribute.ProgressBarStyleHorizontal);
            progressBar.Id = Resource.Id.pb_splashscreen_loading;
            progressBar.Indeterminate = true;
            // SrcIn keeps the bar's shape and replaces its colour with wlColor.
            progressBar.IndeterminateDrawable.SetColorFilter(wlColor, PorterDuff.Mode.SrcIn);
            // ScaleY makes the bar 1.5 times thicker as drawn, without changing the height the
            // layout measures.
            progressBar.ScaleY = 1.5f;
            // Gravity Top places the bar at the frame's top edge; the -2 dp top margin pulls it up
            // slightly, and 5 dp side margins inset it from both edges.
            progressBarLayoutParams = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent, GravityFlags.Top | GravityFlags.CenterHorizontal);
            progressBarLayoutParams.TopMargin = Utilities.DipsToPx(-2, mainActivity);
            progressBarLayoutParams.LeftMargin = Utilities.DipsToPx(5, mainActivity);
            progressBarLayoutParams.RightMargin = Utilities.DipsToPx(5, mainActivity);
            progressBar.LayoutParameters = progressBarLayoutParams;

            // Views are drawn in the order added: logo first, then badge, then the bar on top.
            mainActivity.flSplashScreenFinalFrame.AddView(imageView);
            
            // The badge first tries a drawable named poweredbyjalnotec_ plus the brand, then the
            // plain name. The lookup reads WhiteLabelName rather than splashBrandName, so a brand
            // with no case label in the switch can still get its own badge.
            var poweredbyResourceId = mainActivity.Resources.GetIdentifier("poweredbyjalnotec_" + WhiteLabelName, "drawable", mainActivity.PackageName);
            if (poweredbyResourceId == 0)
            {
                poweredbyResourceId = mainActivity.Resources.GetIdentifier("poweredbyjalnotec", "drawable", mainActivity.PackageName);
            }
            BitmapDrawable poweredbyDrawable = (BitmapDrawable)ContextCompat.GetDrawable(mainActivity, poweredbyResourceId);
            // The badge is sized to one sixth of the screen width with its aspect ratio kept.
            // Example: a 1080-wide screen gives 180; a 540x270 badge gives a scale of 1/3 and a
            // height of 90.
            var defaultBitmapWidth = AppStateSettings.SCREEN_WIDTH / 6f;
            var scale = defaultBitmapWidth / poweredbyDrawable.Bitmap.Width;
            var defaultBitmapHeight = (int)Math.Round(poweredbyDrawable.Bitmap.Height * scale);
            // handleHeightOnNotch is the badge height above 187 source pixels, scaled the same
            // way, and it is taken off the top margin. Example: a 540x247 badge at scale 1/3 gives
            // (247-187)/3 = 20 px; a badge of 187 or less gives 0.
            var handleHeightOnNotch = 0;
            var heightOfCorrectionOnNotch = 187;

            if (poweredbyDrawable.Bitmap.Height > heightOfCorrectionOnNotch)
            {
                handleHeightOnNotch = (int)Math.Round((poweredbyDrawable.Bitmap.Height - heightOfCorrectionOnNotch) * scale);
            }

            var poweredbyLayoutParams = new FrameLayout.LayoutParams((int)defaultBitmapWidth, defaultBitmapHeight, GravityFlags.CenterHorizontal);
            // The top margin places the badge near 90% of the screen height, less 100 px, the
            // notch adjustment and the navigation bar. Example: height 2340, adjustment 20 and bar
            // 126 give (int)(2106 - 100 - 20 - 126) = 1860.
            poweredbyLayoutParams.TopMargin = (int)(AppStateSettings.SCREEN_HEIGHT * 0.9d - 100 - handleHeightOnNotch - GetNavigationBarHeight());
            mainActivity.flSplashScreenFinalFrame.AddView(new ImageView(mainActivity) { LayoutParameters = poweredbyLayoutParams, Background = poweredbyDrawable });
            mainActivity.flSplashScreenFinalFrame.AddView(progressBar);
            
            // Adding to flMain is posted to the handler at the current uptime, so it runs on a
            // later turn of that handler, not inside this call. BringToFront keeps the splash
            // above the other children.
            mainActivity.handlerTimerChecks.PostAtTime(() =>
            {
                mainActivity.flMain.AddView(mainActivity.flSplashScreenFinalFrame);
                mainActivity.flSplashScreenFinalFrame.BringToFront();
                mainActivity.flMain.Invalidate();
            }, SystemClock.UptimeMillis());
        }

        /// <summary>
        /// Settles the region before the app starts. A build whose app_brand is au, gb or nz fixes
        /// it. Any other build loads the saved region and, if there is none, tries the device
        /// country, accepting only au or gb. If a region is set after that, InitAppSetting runs at
        /// once. Otherwise the picker slides up, and InitAppSetting runs only after a choice and
        /// the slide-away.
        /// </summary>
        public void CheckRegion()
        {
            var appBrand = mainActivity.Resources.GetString(JalnoTec.Droid.Resource.String.app_brand);
            switch (appBrand)
            {
                case "au":
                    Region.SetSelectedRegion("au");
                    break;
                case "gb":
                    Region.SetSelectedRegion("gb");
                    break;
                case "nz":
                    Region.SetSelectedRegion("nz");
                    break;
                default:
                    // Its return value is not used; the check below reads
                    // StateSettings.REGION_NAME instead.
                    Region.GetSelectedRegion();

                    if (string.IsNullOrEmpty(StateSettings.REGION_NAME))
                    {
                        var regionName = Utilities.GetUserCountry(mainActivity);
                        // Only au and gb are accepted from the device country. nz or any other
                        // country leaves the region empty, and the picker is shown.
                        if (regionName == "au" || regionName == "gb")
                        {
                            Region.SetSelectedRegion(regionName);
                        }
                    }
                    break;
            }

            // This test covers every branch of the switch, including the fixed builds and the
            // device-country path.
            if (string.IsNullOrEmpty(StateSettings.REGION_NAME))
            {
                var auButton = (TextView)mainActivity.FindViewById(Resource.Id.btn_au_region);
                var ukButton = (TextView)mainActivity.FindViewById(Resource.Id.btn_uk_region);
                var noButton = (TextView)mainActivity.FindViewById(Resource.Id.btn_no_region);
                // Dimming the global wrapper and raising the region wrapper makes the picker the
                // visible, front layer.
                mainActivity.FindViewById(Resource.Id.wrapper_global).Alpha = 0.5f;
                mainActivity.FindViewById<RelativeLayout>(Resource.Id.wrapper_region).BringToFront();
                SlideView(Resource.Id.region_details, true);

                // Each region choice slides the panel down first; InitAppSetting runs from the
                // animation's end callback, after SlideView has removed the panel's parent.
                auButton.Click += (object sender, System.EventArgs e) =>
                {
                    Region.SetSelectedRegion("au");
                    SlideView(Resource.Id.region_details, false, () =>
                    {
                        mainActivity.InitAppSetting();
                    });
                };
                ukButton.Click += (object sender, System.EventArgs e) =>
                {
                    Region.SetSelectedRegion("gb");
                    SlideView(Resource.Id.region_details, false, () =>
                    {
                        mainActivity.InitAppSetting();
                    });
                };
                noButton.Click += (object sender, System.EventArgs e) =>
                {
                    // Declining closes the activity without storing any region.
                    mainActivity.Finish();
                };
            }
            else
            {
                // The picker wrapper is detached from its parent when present, so it cannot sit
                // over the app; if the view is missing, the step is skipped.
                var relativeLayout = mainActivity.FindViewById(Resource.Id.wrapper_region);
                if (relativeLayout != null)
                {
                    (relativeLayout.Parent as ViewGroup)?.RemoveView(relativeLayout);
                }
                mainActivity.InitAppSetting();
            }
        }

        /// <summary>
        /// Plays the slide-in or slide-out animation on the view with the given id and runs
        /// callback when the animation ends. Sliding out also hides the view and removes the view's
        /// parent from its grandparent. The view therefore must sit inside a container that can be
        /// discarded.
        /// </summary>
        private void SlideView(int viewId, bool isUp, System.Action callback = null)
        {
            var view = mainActivity.FindViewById(viewId);
            if (isUp)
            {
                // The view stays invisible while the animation loads and turns visible just before
                // StartAnimation, so it first appears as the slide begins.
                view.Visibility = ViewStates.Invisible;
                Animation animation = AnimationUtils.LoadAnimation(mainActivity, Resource.Animation.animation_from_bottom);

                animation.AnimationEnd += (object sender, Animation.AnimationEndEventArgs e) =>
                {
                    callback?.Invoke();
                };
                view.Visibility = ViewStates.Visible;
                view.StartAnimation(animation);
            }
            else
            {
                Animation animation = AnimationUtils.LoadAnimation(mainActivity, Resource.Animation.animation_to_bottom);

                animation.AnimationEnd += (object sender, Animation.AnimationEndEventArgs e) =>
                {
                    view.Visibility = ViewStates.Gone;
                    (view.Parent.Parent as ViewGroup)?.RemoveView((View)view.Parent);
                    callback?.Invoke();
                };
                view.StartAnimation(animation);
            }
        }

        /// <summary>
        /// Posts work that shows and raises the web view wrapper, removes the splash frame found by
        /// its id from flMain, and starts a location lookup by IP. It uses the same handler and
        /// current-uptime posting as InitializeSplashScreenFinalFrame, so a removal posted after
        /// the add runs after it.
        /// </summary>
        public void RemoveSplash()
        {
            mainActivity.handlerTimerChecks.PostAtTime(() =>
            {
                mainActivity.WrapperWebView.Visibility = ViewStates.Visible;
                mainActivity.WrapperWebView.BringToFront();
                var splashFrame = mainActivity.flMain.FindViewById(Resource.Id.fl_splashscreen_final_frame);
                mainActivity.flMain.RemoveView(splashFrame);
                mainActivity.flMain.Invalidate();
                // The IP-based location lookup starts only once the splash has been removed.
                LocationServices.RetrieveLocationByIPAddress(MainActivity.context);
            }, SystemClock.UptimeMillis());
        }
        
        /// <summary>
        /// Marks the web view not ready, clears the global layout and shows a logo. When
        /// GET_PARAMS_FOR_APP_POPUP_STATUS is "0", a non-cancelable update dialog is shown and the
        /// message text is not added; otherwise pErrorMessage appears as black text under the logo.
        /// </summary>
        public void FullScreenErrorMessage(string pErrorMessage)
        {
            AppStateSettings.WEB_VIEW_READY = false;
            mainActivity.GlobalWrapperLayout.RemoveAllViews();

            ImageView imageViewLogo = new ImageView(mainActivity);
            // The logo drawable is found by the name stored in the white_label_logo_image string
            // resource.
            imageViewLogo.SetImageResource(mainActivity.Resources.GetIdentifier(mainActivity.GetString(Resource.String.white_label_logo_image), "drawable", mainActivity.PackageName));
            // The 320x460 dp size set here is replaced by MatchParent on both axes just below, so
            // the logo fills the layout.
            FrameLayout.LayoutParams layoutParams = new FrameLayout.LayoutParams(Utilities.DipsToPx(320, mainActivity), Utilities.DipsToPx(460, mainActivity));
            layoutParams.Gravity = GravityFlags.Right | GravityFlags.Bottom;
            layoutParams.Height = ViewGroup.LayoutParams.MatchParent;
            layoutParams.Width = ViewGroup.LayoutParams.MatchParent;
            imageViewLogo.LayoutParameters = layoutParams;

            TextView textView = new TextView(mainActivity);

            textView.Text = pErrorMessage;
            // TextSize is in sp, so the result is 14 sp multiplied by whatever Utilities.GetScale
            // returns.
            textView.TextSize = 14 * Utilities.GetScale(mainActivity);
            textView.SetTextColor(Color.Rgb(0, 0, 0));

            FrameLayout.LayoutParams layoutParams2 = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            layoutParams2.TopMargin = Utilities.DipsToPx(50, mainActivity);
            layoutParams2.LeftMargin = Utilities.DipsToPx(20, mainActivity);
            layoutParams2.RightMargin = Utilities.DipsToPx(20, mainActivity);
            layoutParams2.Gravity = GravityFlags.Left;
            textView.LayoutParameters = layoutParams2;

            mainActivity.GlobalWrapperLayout.AddView(imageViewLogo);

            // Equals is called on the status itself, so it must be set before this method runs.
            if (AppStateSettings.GET_PARAMS_FOR_APP_POPUP_STATUS.Equals("0"))
            {
                // SetCancelable(false) keeps back presses and outside taps from dismissing the
                // dialog, and the DialogOnKeyListener also receives key events; the only button
                // opens the store.
                new AlertDialog.Builder(MainActivity.context).SetTitle("Update Required").SetMessage("This version of " + mainActivity.Resources.GetString(Resource.String.app_name) + " is no-longer supported. Please update " + mainActivity.Resources.GetString(Resource.String.app_name) + " in Google Play to continue.").SetPositiveButton("Continue to Google Play", new System.EventHandler<DialogClickEventArgs>(ContinueToGooglePlayAction)).SetOnKeyListener(new DialogOnKeyListener(mainActivity)).SetCancelable(false).Show();
            }
            else
            {
                mainActivity.GlobalWrapperLayout.AddView(textView);
            }
        }

        /// <summary>
        /// Opens this package's store listing through a market: URI. If no activity can handle it,
        /// ActivityNotFoundException is caught, logged and reported with a long toast.
        /// </summary>
        void ContinueToGooglePlayAction(object sender, DialogClickEventArgs e)
        {
            Android.Net.Uri uri = Android.Net.Uri.Parse("market://details?id=" + MainActivity.context.PackageName);
            Intent gotoMarket = new Intent(Intent.ActionView, uri);
            try
            {
                mainActivity.StartActivity(gotoMarket);
            }
            catch (ActivityNotFoundException ex)
            {
                Android.Util.Log.Error("Exception", ex.Message);
                Toast.MakeText(MainActivity.context, "Couldn't launch the market", ToastLength.Long).Show();
            }
        }

        /// <summary>
        /// Clears the popup message and rebuilds the global layout through InitGlobalLayout(false).
        /// </summary>
        void RetryAction(object sender, DialogClickEventArgs e)
        {
            AppStateSettings.GET_PARAMS_FOR_APP_POPUP_MSG = "";
            mainActivity.InitGlobalLayout(false);
        }

        /// <summary>
        /// Closes the activity.
        /// </summary>
        void CancelNegativeAction(object sender, DialogClickEventArgs e)
        {
            mainActivity.Finish();
        }
    }
}
