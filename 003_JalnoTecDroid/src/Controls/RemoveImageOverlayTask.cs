/*
 * Starts a VideoView from a background thread and then hides the image layout covering it, unless
 * FloatingVideoView.forceStop is set. RunInBackground waits until playback has moved past position
 * 0, and OnPostExecute then hides the overlay on the UI thread. If the background work throws, the
 * hide is posted to the layout instead.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Android.Content.Res;
using Android.Content.PM;
using Java.Lang;
using Android.Provider;

namespace JalnoTec.Droid.Controls
{
	class RemoveImageOverlayTask : AsyncTask<Java.Lang.Void, Java.Lang.Void, Java.Lang.Void>
    {
        private FrameLayout imageLayout;
		private string TAG = "RemoveImageOverlayTask";
		public VideoView vVideo;
        public RemoveImageOverlayTask(VideoView vVideo, FrameLayout imageLayout)
        {
			this.vVideo = vVideo;
            this.imageLayout = imageLayout;
        }

        protected override Java.Lang.Void RunInBackground(params Java.Lang.Void[] @params)
        {
			Java.Lang.Thread.CurrentThread().Name = "RemoveImageOverlay";
			try
			{
				Java.Lang.Thread.Sleep (100);
				vVideo.Start ();
				// Polls every 60 ms. The loop also ends when the video is no longer playing, so a
				// stopped video ends the wait.
				while (vVideo.IsPlaying && vVideo.CurrentPosition < 1) {
					Log.Info (TAG, "waiting for video to play");
					Java.Lang.Thread.Sleep (60);
				}
			}catch(Java.Lang.Exception e){
				imageLayout?.Post (UpdateVisibility);
				e.PrintStackTrace ();
			}
			return null;
        }

		private void UpdateVisibility()
		{
			if(imageLayout != null && !FloatingVideoView.forceStop){
				imageLayout.Visibility = ViewStates.Gone;
			}
		}

        protected override void OnPostExecute(Java.Lang.Void result)
        {
			UpdateVisibility ();
        }

        protected override void OnPostExecute(Java.Lang.Object result)
        {
			base.OnPostExecute (result);
        }
    }
}
