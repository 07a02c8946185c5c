/*
 * Handles a button click in the edit-text dialog by acting on its DialogEditTextboxLayout
 * according to a flag. Flag 0 hides the soft keyboard and calls openEditTextDialogAndroidDone in
 * the shared CustomWebView, passing the stored value and the box's text. Flag 1 only hides the
 * keyboard, and any other flag does nothing.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Webkit;

namespace JalnoTec.Droid.Controls
{
	public class DialogInterfaceOnClick : Java.Lang.Object, IDialogInterfaceOnClickListener
	{
		private Context context;
		private DialogEditTextboxLayout EditTextboxLayout;
		private string value;
		private int flags;
		public DialogInterfaceOnClick(Context context, DialogEditTextboxLayout editTextboxLayout, string value, int flags)
		{
			this.value = value;
			this.context = context;
			this.EditTextboxLayout = editTextboxLayout;
			this.flags = flags;
		}

		public void OnClick(IDialogInterface dialog, int which)
		{
			if(flags == 0)
			{
				InputMethodManager inputMethodManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
				inputMethodManager.HideSoftInputFromWindow(EditTextboxLayout.GetEditText().WindowToken, 0);
				CustomWebView.GetInstance(context).EvaluateJavascript(string.Format("openEditTextDialogAndroidDone('{0}', '{1}');", EscapeJavascript(value), EscapeJavascript(EditTextboxLayout.GetEditText().Text)));
			}
			else if (flags == 1)
			{
				InputMethodManager inputMethodManager = (InputMethodManager)context.GetSystemService(Context.InputMethodService);
				inputMethodManager.HideSoftInputFromWindow(EditTextboxLayout.GetEditText().WindowToken, 0);
			}
			
		}

		/// <summary>
		/// Returns an empty string for null. Backslashes are escaped first so the backslashes added
		/// for quotes and line breaks are not doubled. The text then fits inside a single-quoted
		/// JavaScript literal, so it'd becomes it\'d.
		/// </summary>
		private static string EscapeJavascript(string text)
		{
			if (text == null)
				return "";
			return text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
		}
	}
}
