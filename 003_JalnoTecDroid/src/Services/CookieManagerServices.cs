// The app's cookies: the web view keeps the site's session cookies.
using Android.Content;
using Android.Webkit;

namespace JalnoTec.Droid.Services
{
    public class CookieManagerServices
    {
        public static void CreateCookieManager(Context context)
        {
            CookieManager.Instance.SetAcceptCookie(true);
        }
    }
}
