/*
 * Evaluates its stored JavaScript string in the given web view each time the dialog button it is
 * attached to is clicked; the dialog and the button index are ignored.
 */
using Android.Content;
using JalnoTec.Droid.Controls;

namespace JalnoTec.Droid.Listeners
{
    internal class CancelOnclickListener : Java.Lang.Object, IDialogInterfaceOnClickListener
    {
        private CustomWebView WrapperWebView;
        private string strCancelCallBackFunction;

        public CancelOnclickListener(CustomWebView WrapperWebView, string strCancelCallBackFunction)
        {
            this.WrapperWebView = WrapperWebView;
            this.strCancelCallBackFunction = strCancelCallBackFunction;
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            // The string is run as given, so it must be a complete script expression.
            WrapperWebView.EvaluateJavascript(strCancelCallBackFunction);
        }
    }
}
