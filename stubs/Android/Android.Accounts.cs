// Stand-in for the Android platform: android.accounts. Apps see no accounts of other apps (Android 8+).
using Android.Content;

namespace Android.Accounts
{
    public class Account : Java.Lang.Object
    {
        public Account(string name, string type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public string Type { get; }
    }

    public class AccountManager : Java.Lang.Object
    {
        public static AccountManager Get(Context context) => new AccountManager();

        public Account[] GetAccountsByType(string type) => new Account[0];
    }
}
