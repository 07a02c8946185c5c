/*
 * Handles a click on the tablet logo by running two scripts in the wrapper web view; both are
 * posted to the UI thread in call order, so ResignTextField runs first.
 */
using Android.Views;

namespace JalnoTec.Droid.Controls
{
	internal class TabletLogoImageViewOnClick : Java.Lang.Object, View.IOnClickListener
    {
        private CustomWebView WrapperWebView;

        public TabletLogoImageViewOnClick(CustomWebView WrapperWebView)
        {
            this.WrapperWebView = WrapperWebView;
        }

        public void OnClick(View v)
        {
			WrapperWebView.EvaluateJavascript ("ResignTextField();");
			WrapperWebView.EvaluateJavascript ("RespondToTabBarClick(Tab_LocatePharmacies);");
        }
    }
}
