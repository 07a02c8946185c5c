/*
 * Returns the name of the first Google account on the device, which for these accounts is the
 * email address, or null when none is visible to the app.
 */
using Android.App;
using Android.Content;
using Android.Accounts;

namespace JalnoTec.Droid.Services
{
    public class UserEmailFetcher
    {
        public static string GetEmail(Context context)
        {
            AccountManager accountManager = AccountManager.Get(context);
            Account account = GetAccount(accountManager);
            if (account == null)
                return null;
            return account.Name;
        }

        private static Account GetAccount(AccountManager accountManager)
        {
            // Only accounts of type "com.google" are considered; when there are several, the first
            // in the returned array is used.
            Account[] accounts = accountManager.GetAccountsByType("com.google");
            return accounts.Length > 0 ? accounts[0] : null;
        }
    }
}
