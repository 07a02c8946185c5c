// The external sign-in job: sign-in and sign-out through a browser tab (OIDC) at the identity
// provider stand-in, and whether the phone can show custom tabs.
using System;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Host;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JalnoTec.Tests
{
    public class ExternalSignInTests
    {
        /// <summary>
        /// Lazy, so the identity provider starts once, on the first test that needs its address.
        /// </summary>
        static readonly Lazy<string> provider = new Lazy<string>(() => Phone.StartStub("IdentityProvider", ""));
        /// <summary>
        /// Redirects are not followed, so Browse can read the Location header that points at the
        /// app's own scheme.
        /// </summary>
        static readonly HttpClient browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        /// <summary>
        /// Options sent with the sign-in and logout actions. Issuer is the address of the running
        /// provider, read from the Lazy each time.
        /// </summary>
        static string Config => JsonConvert.SerializeObject(new
        {
            Issuer = provider.Value, ClientId = "jalnotec-app", RedirectUri = "com.jalnotec.droid:/oauth2redirect",
            PostLogoutRedirectUri = "com.jalnotec.droid:/signedout", Scope = "openid profile", Provider = "Google"
        });

        [Fact]
        public void Sign_in_through_the_tab_gives_the_tokens_and_sign_out_ends_the_session()
        {
            using (var phone = new Phone())
            {
                // The last argument is the option id that the answer must echo back as option.id.
                phone.Action("ExternalSignInRequest", Config, "4");
                var tab = Tab(phone);
                Assert.StartsWith(provider.Value + "/connect/authorize?", tab);
                Assert.Contains("provider=Google", tab);
                // Fetches the authorize page as the browser would. The provider answers with a
                // redirect to the app's redirect URI carrying the code.
                var redirect = Browse(tab);
                Assert.StartsWith("com.jalnotec.droid:/oauth2redirect?code=", redirect);
                // Tapping the redirect link hands it back to the app, which then completes the
                // sign-in.
                phone.Do(() => Device.Tap(null, redirect));

                var answer = Answer(phone, "ExternalSignInRequest");
                Assert.Equal("4", (string)answer["option"]["id"]);
                var data = answer["data"];
                Assert.True((bool)data["success"]);
                var idToken = (string)data["idToken"];
                // The ID token is three dot-separated parts. The middle one is base64url JSON
                // claims, which Pad turns into plain base64 before decoding.
                var claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(Pad(idToken.Split('.')[1]))));
                Assert.Equal("alice", (string)claims["sub"]);
                Assert.Equal("jalnotec-app", (string)claims["aud"]);
                Assert.False(string.IsNullOrEmpty((string)data["accessToken"]));
                // expiresIn is an absolute time, not a count of seconds, and must lie more than 30
                // minutes ahead.
                Assert.True((DateTimeOffset)data["expiresIn"] > DateTimeOffset.Now.AddMinutes(30));
                Assert.Equal("Bearer", (string)data["tokenType"]);
                Assert.Equal("openid profile", (string)data["scope"]);

                phone.Action("ExternalLogoutRequest", Config, "5");
                tab = Tab(phone);
                // Logout sends the ID token from the sign-in as id_token_hint.
                Assert.Contains("/connect/endsession?id_token_hint=" + idToken, tab);
                phone.Do(() => Device.Tap(null, Browse(tab)));
                Assert.True((bool)Answer(phone, "ExternalLogoutRequest")["data"]["success"]);
            }
        }

        [Fact]
        public void Logout_before_login_and_after_a_closed_tab_answers_401_and_the_closed_tab_UserCancel()
        {
            using (var phone = new Phone())
            {
                // Before any sign-in, logout answers with error 401 without opening a tab.
                phone.Action("ExternalLogoutRequest", Config, "3");
                var data = Answer(phone, "ExternalLogoutRequest")["data"];
                Assert.Equal("401", (string)data["error"]);
                Assert.Equal("Cannot logout before login", (string)data["errorDescription"]);

                phone.Action("ExternalSignInRequest", Config, "4");
                Tab(phone);
                // Going back closes the tab with no redirect. The app reports this as UserCancel,
                // and the page of the other app is cleared.
                phone.Do(Device.Back);
                Assert.Equal("UserCancel", (string)Answer(phone, "ExternalSignInRequest")["data"]["error"]);
                Assert.Null(Device.OtherAppPage);

                // The cancelled sign-in left no session, so logout is still refused.
                phone.Action("ExternalLogoutRequest", Config, "5");
                Assert.Equal("401", (string)Answer(phone, "ExternalLogoutRequest")["data"]["error"]);
            }
        }

        [Theory]
        [InlineData("120.0.6099.144", false, true)]
        [InlineData("42.0.2311.111", false, true)]
        [InlineData("41.0.2272.96", false, false)]
        [InlineData("120.0.6099.144", true, false)]
        [InlineData(null, false, false)]
        public void Custom_tabs_need_chrome_42_or_later_installed_and_enabled(string chrome, bool off, bool supported)
        {
            // InstalledPackages and DisabledPackages are static device state, so the original
            // entry is saved here and put back in finally.
            var installed = Device.InstalledPackages["com.android.chrome"];
            try
            {
                Device.InstalledPackages.Remove("com.android.chrome");
                if (chrome != null)
                {
                    Device.InstalledPackages["com.android.chrome"] = chrome;
                }
                if (off)
                {
                    Device.DisabledPackages.Add("com.android.chrome");
                }
                using (var phone = new Phone())
                {
                    phone.Action("IsSupportedCustomTabsRequest", "", "7");
                    Assert.Equal(supported, (bool)Answer(phone, "IsSupportedCustomTabsRequest")["data"]);
                }
            }
            finally
            {
                Device.InstalledPackages["com.android.chrome"] = installed;
                Device.DisabledPackages.Clear();
            }
        }

        // The page the custom tab was asked to open, once the provider's discovery has come.
        static string Tab(Phone phone)
        {
            // Polls up to 100 times 50 ms, about 5 s. Each wait goes through phone.Do, and the
            // result is null if no page was asked for in that time.
            for (var i = 0; i < 100 && Device.OtherAppPage == null; i++)
            {
                phone.Do(() => Thread.Sleep(50));
            }
            return Device.OtherAppPage;
        }

        // The person goes through the tab's page: the provider redirects to the app's scheme.
        static string Browse(string page) => browser.GetAsync(page).Result.Headers.Location.ToString();

        // The app's last answer to the page for this action.
        static JObject Answer(Phone phone, string action)
        {
            // Matches the JSON the app passes to window.postMessage for this callback. The greedy
            // .* runs to the last "}" before ",'", so nested objects stay whole.
            var pattern = new Regex(@"window\.postMessage\((\{""action"":""xamarin"",""callback"":""" + action + @""".*\}),'");
            for (var i = 0; i < 100 && !pattern.IsMatch(phone.Shown); i++)
            {
                phone.Do(() => Thread.Sleep(50));
            }
            var matches = pattern.Matches(phone.Shown);
            Assert.NotEmpty(matches);
            // The last match is taken, so an earlier answer to the same action is not read again.
            return JObject.Parse(matches[matches.Count - 1].Groups[1].Value);
        }

        /// <summary>
        /// Base64url to base64: '-' and '_' become '+' and '/', then '=' pads to a multiple of 4.
        /// Length 10 gets (4 - 2) % 4 = 2 signs; length 12 gets (4 - 0) % 4 = 0.
        /// </summary>
        static string Pad(string b64) => b64.Replace('-', '+').Replace('_', '/').PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=');
    }
}
