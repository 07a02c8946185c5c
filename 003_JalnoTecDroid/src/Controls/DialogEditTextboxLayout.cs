/*
 * Builds a vertical layout that wraps an inflated row holding a title and a textbox, for use as a
 * dialog's content. The title shows the given name and the box starts with the given text.
 * GetEditText returns the textbox so click listeners can read what was typed and hide the
 * keyboard.
 */
using Android.Content;
using Android.Widget;
using Android.Views;

namespace JalnoTec.Droid.Controls
{
    public class DialogEditTextboxLayout : LinearLayout
    {
        private EditText editText;
        public DialogEditTextboxLayout(Context context,string name, string text) : base(context)
        {
            LinearLayout.LayoutParams layoutparams = new LinearLayout.LayoutParams(
                LayoutParams.MatchParent,
                LayoutParams.WrapContent
            );
            layoutparams.SetMargins(15, 0, 15, 0);
            base.LayoutParameters = layoutparams;
            Orientation = Orientation.Vertical;
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            var row = inflater.Inflate(Resource.Layout.EditText, null, false);
            TextView title = row.FindViewById<TextView>(Resource.Id.TextViewTitle);
            editText = row.FindViewById<EditText>(Resource.Id.EditTextBox);
            title.Text = name;
            editText.Text = text;
            // Places the cursor after the last character, so for the text "abc" the caret sits at
            // index 3.
            editText.SetSelection(editText.Text.Length);
            AddView(row);
        }

        public EditText GetEditText()
        {
            return editText;
        }
    }
}
