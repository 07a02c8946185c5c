/*
 * Supplies a Java-callable dialog button listener bound to a MainActivity; OnClick receives the
 * dialog and the code of the pressed button.
 */
using System;
using Android.Content;

namespace JalnoTec.Droid.Controls
{
	public class DialogInterfaceListener : Java.Lang.Object,IDialogInterfaceOnClickListener
	{
        private MainActivity context;

        public DialogInterfaceListener(MainActivity context)
		{
            this.context = context;
		}

        public void OnClick(IDialogInterface dialog, int which)
        {
        }
    }
}
