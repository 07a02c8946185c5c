/*
 * Handles a dialog's OK button by running JavaScript in the given web view, using the second entry
 * of the parameter array as the script.
 */
using System;
using Android.Content;
using JalnoTec.Droid;

namespace JalnoTec.Droid.Controls
{
    class DialogInterfaceOkListener : Java.Lang.Object, IDialogInterfaceOnClickListener
    {
        MainActivity context;
        CustomWebView WrapperWebView;
        string[] parameters;
        public DialogInterfaceOkListener(MainActivity context, CustomWebView WrapperWebView, string[] parameters)
        {
            this.context = context;
            this.WrapperWebView = WrapperWebView;
            this.parameters = parameters;
        }

        public void OnClick(IDialogInterface dialog, int which)
        {
            // Nothing runs for any other array length, and a null second entry runs an empty
            // script.
            if(parameters.Length == 2)
                WrapperWebView.EvaluateJavascript(parameters[1] ?? "");
        }
    }
}
