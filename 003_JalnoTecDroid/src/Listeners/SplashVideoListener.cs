/*
 * Ends the splash video phase: on completion or on any playback error it makes the solution logo
 * layout visible above the video and sets the global SPLASH_DONE_PLAYING flag. The static method
 * can also be called directly, with a MainActivity as context.
 */
using Android.Content;
using Android.Media;
using Android.Views;
using Android.Widget;
using static JalnoTec.Core.Constants.Global;

namespace JalnoTec.Droid.Listeners
{
    class SplashVideoListener : Java.Lang.Object, MediaPlayer.IOnCompletionListener, MediaPlayer.IOnErrorListener
    {
        Context ctx;

        public SplashVideoListener(Context ctx)
        {
            this.ctx = ctx;
        }

        public void OnCompletion(MediaPlayer mp)
        {
            AddFinalFrameOfSplashScreenVideo(ctx);
        }

        public bool OnError(MediaPlayer mp, [Android.Runtime.GeneratedEnum] MediaError what, int extra)
        {
            AddFinalFrameOfSplashScreenVideo(ctx);
            // Returning true tells MediaPlayer the error is handled, so it does not also call
            // OnCompletion.
            return true;
        }

        public static void AddFinalFrameOfSplashScreenVideo(Context ctx)
        {
            FrameLayout solutionLogoLayout = (FrameLayout)((MainActivity)ctx).FindViewById(Resource.Id.solutionLogoLayout);
            if (solutionLogoLayout != null)
            {
                solutionLogoLayout.Visibility = ViewStates.Visible;
                solutionLogoLayout.BringToFront();
            }
            // Set even when the logo layout is not found.
            AppStateSettings.SPLASH_DONE_PLAYING = true;
        }
    }
}
