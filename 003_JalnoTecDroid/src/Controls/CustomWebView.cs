/*
 * Extends WebView so scripts can be run from any thread and vertical scrolling can be frozen.
 * EvaluateJavascript posts its work to the UI thread of the MainActivity held in
 * MainActivity.context. While scrolling is disabled, OnScrollChanged snaps back to the last
 * allowed offset.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidX.AppCompat.App;

namespace JalnoTec.Droid.Controls
{
	public class CustomWebView: WebView
	{

		private Context mContext;

		public static CustomWebView GetInstance(Context context){
			// Ignores the context argument and finds the view with id webview in
			// MainActivity.context, so it returns that activity's layout instance.
			return (CustomWebView) ((MainActivity) MainActivity.context).FindViewById(Resource.Id.webview);
		}

		private bool allowScrolling = true;
		private int lastScroll;

		public CustomWebView(Context context) : base(context)
		{
			mContext = context;
		}

		public void DisableUserInteraction()
		{
			this.SetOnTouchListener(null);
		}

		public void EnableUserInteraction()
		{
			allowScrolling = true;
		}

		public void EvaluateJavascript(string script)
		{
			if (Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
			{
				((MainActivity) MainActivity.context).RunOnUiThread(delegate () { base.EvaluateJavascript(script, null); });
			}
			else
			{
				((MainActivity) MainActivity.context).RunOnUiThread(delegate () { base.LoadUrl("javascript: " + script); });
			}
		}

		protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
		{
			if (allowScrolling)
			{
				base.OnScrollChanged(l, t, oldl, oldt);
				lastScroll = t;
			}
			else
			{
				base.ScrollTo(0, lastScroll);
			}
		}

		public void DisableUserScroll()
		{
			allowScrolling = false;
		}

	}
}
