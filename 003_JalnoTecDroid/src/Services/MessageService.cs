// The app's rich message: the site's "title---message" shown in the app's alert dialog.
using System.Linq;
using Android.Content;

namespace JalnoTec.Droid.Services
{
    public class MessageService
    {
        private readonly MainActivity mainActivity;

        public MessageService(MainActivity mainActivity)
        {
            this.mainActivity = mainActivity;
        }

        public void ShowRichMessage(string[] messageParts, Context context)
        {
            // The first part is the title and the rest the message's lines; a single part is the
            // message, under the app's name.
            bool hasTitle = messageParts.Length > 1;
            string title = hasTitle ? messageParts[0] : context.Resources.GetString(Resource.String.alertstrAppName);
            mainActivity.layoutScreen.ShowAlertDialog(title, string.Join("\n", messageParts.Skip(hasTitle ? 1 : 0)), "OK");
        }
    }
}
