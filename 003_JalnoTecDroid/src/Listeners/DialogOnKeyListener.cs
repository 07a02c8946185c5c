/*
 * Consumes every key event sent to the dialog and finishes the MainActivity when Back is pressed,
 * so no key can dismiss the dialog alone.
 */
using Android.Content;
using Android.Views;

namespace JalnoTec.Droid.Listeners {
    class DialogOnKeyListener : Java.Lang.Object, IDialogInterfaceOnKeyListener
    {
        private MainActivity context;

        public DialogOnKeyListener(MainActivity context)
        {
            this.context = context;
        }

        public bool OnKey(IDialogInterface dialog, Keycode keyCode, KeyEvent e)
        {
            if (keyCode == Keycode.Back)
            {
                context.Finish();
            }
            // True marks every key as handled, including ones other than Back.
            return true;
        }
    }
}
