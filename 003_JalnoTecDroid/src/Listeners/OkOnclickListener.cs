/*
 * Evaluates its stored JavaScript string in the given web view on each click of the dialog button
 * it is attached to; it behaves like CancelOnclickListener and differs only in the string
 * supplied.
 */
using Android.Content;
using JalnoTec.Droid.Controls;

namespace JalnoTec.Droid.Listeners
{
    internal class OkOnclickListener : Java.Lang.Object, IDialogInterfaceOnClickListener
    {
        private CustomWebView WrapperWebView;
        private string strOKCallBackFunction;

        public OkOnclickListener(CustomWebView WrapperWebView, string strOKCallBackFunction)
        {
            this.WrapperWebView = WrapperWebView;
            this.strOKCallBackFunction = strOKCallBackFunction;
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            WrapperWebView.EvaluateJavascript(strOKCallBackFunction);
        }
    }
}
