/*
 * Plays a raw video resource inside a positioned frame, with a still drawable layered over it that
 * is hidden once the player is prepared and shown again with an end image when playback completes
 * or fails. The constructor derives both drawable names and the video resource id, then wires this
 * view as the prepared, completion and error listener. SetFrame positions the view, and PlayVideo
 * and ForceStopPlayback switch the first-frame and last-frame images in the shared web page. The
 * static forceStop flag is shared by all instances: it suppresses overlay removal in OnPrepared,
 * makes IsPlaying report false, and makes ReleaseResources stop the player before the view is
 * removed from its parent layer.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using static JalnoTec.Core.Constants.Global;
using JalnoTec.Droid.Integration;
using JalnoTec.Droid.Utils;
using System;

namespace JalnoTec.Droid.Controls
{
	public class FloatingVideoView : FrameLayout, MediaPlayer.IOnCompletionListener, MediaPlayer.IOnErrorListener , MediaPlayer.IOnPreparedListener
	{
		VideoView vVideo;
		FrameLayout imageLayout;
		string endImage;
		string startImage;
		Context context;
		int videoResourceId;
		Handler handler;
		bool videoLoaded = false;

		/// <summary>
		/// Static, so setting it on one instance affects every FloatingVideoView; OnPrepared reads
		/// it and then resets it to false.
		/// </summary>
		public static bool forceStop { get; set; }

		float scale = 1;

		public FloatingVideoView (Context context, string filename, string overlayImageStart, string overlayImageEnd, string startImageId, string endImageId, int topOffset) : base (context)
		{
			vVideo = new VideoView (context);
			imageLayout = new FrameLayout (context);
			this.context = context;
			// Turns a file name into a drawable resource name, e.g. "Intro-Start.png" becomes
			// "intro_start"; a name with no dot throws, because IndexOf returns -1 and Substring
			// gets a negative length.
			startImage = overlayImageStart.Substring(0, overlayImageStart.IndexOf(".")).ToLower().Replace("-", "_");
			endImage = overlayImageEnd.Substring (0, overlayImageEnd.IndexOf (".")).ToLower ().Replace ("-", "_");
			// GetIdentifier returns 0 when no drawable matches, and a background resource of 0
			// leaves the overlay without a background.
			int resID = Resources.GetIdentifier(startImage, "drawable", Utilities.GetPackageName());
			imageLayout.SetBackgroundResource(resID);
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat) {
				vVideo.SetZOrderMediaOverlay (true);
				vVideo.SetZOrderOnTop (true);
			}
			// The raw video is found by the same lower-case, underscore-for-hyphen rule, but the
			// extension is not stripped, so a name that still carries one will not match a
			// resource and yields id 0.
			videoResourceId = Resources.GetIdentifier (filename.ToLower().Replace("-", "_"), "raw", Utilities.GetPackageName ());
			vVideo.Background = null;
			vVideo.SetOnPreparedListener(this);
			vVideo.SetOnCompletionListener (this);
			vVideo.SetOnErrorListener (this);
			// The android.resource URI built from the package name and the numeric id makes the
			// player read the video straight from the app's raw resources.
			vVideo.SetVideoURI(Android.Net.Uri.Parse("android.resource://" + Utilities.GetPackageName() + "/" + videoResourceId));
			this.AddView (vVideo);
			// The overlay is added after the video, so it draws above it in this FrameLayout until
			// RemoveImageOverlayTask removes it.
			this.AddView (imageLayout);   
		}

		public void OnCompletion (MediaPlayer mp)
		{
			CompleteVideo ();
		}

		public bool OnError (MediaPlayer mp, [Android.Runtime.GeneratedEnum] MediaError what, int extra)
		{
			Log.Info ("VideoError", what.ToString () + " _ " + extra.ToString ());
			CompleteVideo ();
			return true;
		}

		public void OnPrepared (MediaPlayer mp)
		{
			// The overlay is removed only when no forced stop is pending; forceStop is then
			// cleared so the next video behaves normally, and videoLoaded allows IsPlaying to
			// report true.
			if (!forceStop) {
                new RemoveImageOverlayTask (vVideo, imageLayout).Execute ();
			}

			forceStop = false;

			videoLoaded = true;
		}

		public void SetFrame(int calcPosX, int calcPosY, int intVideoWidth, int intVideoHeight) 
		{
			// Width, height and both margins are multiplied by scale, which stays 1, and converted
			// from dips to pixels by Utilities.DipsToPx before use.
			LayoutParams videoLayout = new LayoutParams(Utilities.DipsToPx((int)(intVideoWidth * scale), context), Utilities.DipsToPx((int)(intVideoHeight * scale), context), GravityFlags.Left);
			videoLayout.TopMargin = Utilities.DipsToPx((int)(calcPosY * scale), context);
			videoLayout.LeftMargin = Utilities.DipsToPx((int)(calcPosX * scale), context);

			// On tablets the left margin grows by the side menu width so the frame sits beside the
			// menu; this cast requires the context to be a MainActivity.
			if (Utilities.IsTablet(context)) {
				videoLayout.LeftMargin += ((MainActivity)context).layoutScreen.GetSideMenuWidth();
			}
			LayoutParameters = videoLayout;
		}

		public void PlayVideo()
		{
			// The VideoView is not started here; when allowed, only the page's first-frame div is
			// hidden and its last-frame div shown. A missing player, a player that is already
			// playing, or a forced stop all go to ForceStopPlayback.
			if (vVideo != null && !vVideo.IsPlaying && !forceStop) {
				CustomWebView webView = CustomWebView.GetInstance (context);

				webView.EvaluateJavascript ("$('div[id^=\"MessageDetailFirstFrameImage\"]').hide();");
				webView.EvaluateJavascript ("$('div[id^=\"MessageDetailLastFrameImage\"]').show();");
				
            }
			else
				ForceStopPlayback ();
		}
			
		public bool IsPlaying()
		{
			// While a forced stop is pending this returns false, whatever the player's state.
			if (forceStop)
				return !forceStop;

			return vVideo != null && videoLoaded && vVideo.IsPlaying;
		}

		public void StopPlaying()
		{
			if (vVideo != null)
				vVideo.StopPlayback ();
		}

		public void ForceStopPlayback()
		{
			// Set before ReleaseResources so that its delayed action also stops the player.
			forceStop = true;

			CustomWebView webView = CustomWebView.GetInstance (context);

            webView.EvaluateJavascript ("$('div[id^=\"MessageDetailFirstFrameImage\"]').hide();");
			webView.EvaluateJavascript ("$('div[id^=\"MessageDetailLastFrameImage\"]').show();");

			// Turn on the overlay-image
			imageLayout.Visibility = ViewStates.Visible;

            ReleaseResources ();
		}

		public void ReleaseResources()
		{

            // The action runs on this thread's looper after 150 ms. It looks up the fvVideo view
            // by id inside layoutMessageDetail and removes it, instead of acting on this instance
            // directly.
            handler = new Handler();
            Action removeVideoView = () =>
            {
                if (forceStop && vVideo != null)
                {
                    vVideo.StopPlayback();
                    vVideo.SetBackgroundColor(Color.Transparent);
                }

                FrameLayout messageLayer = (FrameLayout) ((Android.App.Activity)context).FindViewById(Resource.Id.layoutMessageDetail);
                FloatingVideoView floatingVideo = (FloatingVideoView)((Android.App.Activity)context).FindViewById(Resource.Id.fvVideo);

                if(floatingVideo != null)
                {
                    messageLayer.RemoveView(floatingVideo);
                    floatingVideo.RemoveAllViews();
                }
            };

			handler.PostDelayed(removeVideoView, 150);
		}

		protected void RemoveAll(){
			// Detaches both children and drops the references to them.
			this.RemoveAllViews ();
			vVideo = null;
            imageLayout = null;
		}

		void CompleteVideo()
		{
			// The end image goes on both the video and the overlay, and the overlay is brought to
			// the front, so the last frame stays visible until the delayed removal runs.
			int resID = Resources.GetIdentifier (endImage, "drawable", Utilities.GetPackageName());
			vVideo.SetBackgroundResource (resID);
			imageLayout.SetBackgroundResource (resID);
			imageLayout.Visibility = ViewStates.Visible;
            imageLayout.BringToFront();
            vVideo.SetBackgroundResource(resID);
			ReleaseResources ();
		}
	}
}
