// The session job (legacy-credential login, saved login, log-out, activation code) and the PIN and
// biometric unlock.
using System.Linq;
using Android.Host;
using JalnoTec.Core.Settings;
using JalnoTec.Droid;
using JalnoTec.Droid.Settings;
using Xunit;

namespace JalnoTec.Tests
{
    /// <summary>
    /// Each test starts its own Phone in region "au" and drives the app's session actions, reading
    /// the saved results back through the app's Preferences.
    /// </summary>
    public class SessionTests
    {
        /// <summary>
        /// In this string, "true" appears only as the Data value, so Replace("true", x) changes
        /// only that value.
        /// </summary>
        const string KeepMeLogin = "{\"Action\":\"POST\",\"Kind\":\"keepMeLogin\",\"Data\":\"true\"}";

        static Preferences Prefs => Preferences.GetInstance(Android.App.Application.Context);

        /// <summary>
        /// Data is written raw: Reply("X", "{}") gives "callback":"X","data":{}.
        /// </summary>
        static string Reply(string action, string data) => $"\"callback\":\"{action}\",\"data\":{data}";

        /// <summary>
        /// Quotes the word, so Said("PinUnlockRequest", "Fail") gives
        /// "callback":"PinUnlockRequest","data":"Fail".
        /// </summary>
        static string Said(string action, string word) => Reply(action, "\"" + word + "\"");

        [Fact]
        public void Legacy_credential_logs_in_once_and_renumbers_the_old_reminders()
        {
            using (var phone = new Phone())
            {
                // What the old version left: the member, its password encrypted, reminders without ids.
                Prefs.SaveStringPreference("rememberUser", "100200");
                Prefs.SaveStringPreferenceWithEncryption("MemberPassword", "secret");
                Prefs.SaveStringPreference("take_my_meds_notifications", "[{\"label\":\"Breakfast\",\"time\":\"7:00AM\",\"state\":1},{\"label\":\"Dinner\",\"time\":\"6:30PM\",\"state\":1}]");
                // The reply carries the saved member as user_id and begins a key value.
                Assert.Contains(Reply("LoginUsingLegacyCredential", "{\"user_id\":\"100200\",\"key\":\""), phone.Action("LoginUsingLegacyCredential"));
                // The concatenation is "" only if both the member and its password were cleared.
                Assert.Equal("", Prefs.LoadStringPreference("rememberUser") + Prefs.LoadStringPreference("MemberPassword"));
                // The two saved reminders come back as alarms whose last words are the ids #1 and
                // #2.
                Assert.Equal(new[] { "#1", "#2" }, Device.Alarms().Select(a => a.Split(' ').Last()).OrderBy(id => id));
                // With the credentials gone, a second call answers an empty object.
                Assert.Contains(Reply("LoginUsingLegacyCredential", "{}"), phone.Action("LoginUsingLegacyCredential"));
            }
        }

        /// <summary>
        /// Rows: nothing saved; a wrong password; the right password but an endpoint that is not
        /// the back-end replacement.
        /// </summary>
        [Theory]
        [InlineData(null, null, null)]
        [InlineData("100200", "wrong", null)]
        [InlineData("100200", "secret", "http://127.0.0.1:9")]
        public void Legacy_credential_not_saved_or_refused_answers_an_empty_object(string member, string word, string endpoint)
        {
            using (var phone = new Phone())
            {
                if (member != null)
                {
                    Prefs.SaveStringPreference("rememberUser", member);
                    Prefs.SaveStringPreferenceWithEncryption("MemberPassword", word);
                }
                // Set after the Phone has started, so only calls made from here on use it.
                AppConfiguration.REST_SERVICE_ENDPOINT["au"] = endpoint ?? Phone.Backend;
                Assert.Contains(Reply("LoginUsingLegacyCredential", "{}"), phone.Action("LoginUsingLegacyCredential"));
                // In every row the saved member is cleared.
                Assert.Equal("", Prefs.LoadStringPreference("rememberUser"));
            }
        }

        [Fact]
        public void Saved_login_and_care_givers_are_cleared_by_log_out()
        {
            using (var phone = new Phone())
            {
                // Device.Current is cast to read the activity's caregivers field directly.
                var app = (MainActivity)Device.Current;
                phone.Action("WebViewReady");
                Assert.DoesNotContain("UpdatePushServiceToken", phone.Action("SaveLoginCredentials", "{\"User\":\"100200\",\"AutoLogin\":false}"));
                Assert.Contains("UpdatePushServiceToken", phone.Action("SaveLoginCredentials", "{\"User\":\"100200\",\"AutoLogin\":true}"));
                Assert.True(Prefs.LoadBooleanPreference("AutoLoginOn"));
                phone.Action("KeepLogin", "true");
                phone.Action("SaveCacheLocal");
                // "Alice|||Smith" gives the active user "Alice", and "Bob||Carol" splits into two
                // caregivers.
                phone.Action("SetMemberName", "Alice|||Smith");
                phone.Action("ActivateCareGiverMode", "Bob||Carol");
                phone.Action("OfflineMode_Request", KeepMeLogin);
                Assert.Equal("Alice", Core.Constants.Global.AppStateSettings.ActiveUser);
                Assert.Equal(new[] { "Bob", "Carol" }, app.caregivers);
                Assert.True(Prefs.LoadBooleanPreference("isAgreedPolicy") && Prefs.LoadStringPreference("KeepLogin") == "true");

                // Log-out clears the user and the caregivers, turns auto-login off, and puts back
                // a reminder list that contains "Bed Time".
                phone.Action("LogOut");
                Assert.Equal("", Core.Constants.Global.AppStateSettings.ActiveUser);
                Assert.Null(app.caregivers);
                Assert.False(Prefs.LoadBooleanPreference("AutoLoginOn"));
                Assert.Contains("Bed Time", Prefs.LoadStringPreference("take_my_meds_notifications"));
                // The keepMeLogin read answers the string "{}" after log-out.
                Assert.Contains("\"data\":\"{}\"", phone.Action("OfflineMode_Request", "{\"Action\":\"GET\",\"Kind\":\"keepMeLogin\"}"));
                phone.Action("RemoveSavedCredentials");
                Assert.False(Prefs.LoadBooleanPreference("HasRegistreredForPushNotifications"));

                Prefs.SaveStringPreference("whiteLabelName", "acme");
                Assert.Contains(Reply("GetWhiteLabelName", "{\"whiteLabelName\":\"acme\"}"), phone.Action("GetWhiteLabelName"));
                // Loading the login screen clears the white-label name saved just above.
                Assert.Contains("WebView loads", phone.Action("RedirectToLoginScreen"));
                Assert.Contains(Reply("GetWhiteLabelName", "{\"whiteLabelName\":\"\"}"), phone.Action("GetWhiteLabelName"));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Activation_code_is_in_the_site_url_only_while_it_is_being_stored(bool storing)
        {
            using (var phone = new Phone())
            {
                Prefs.SaveBooleanPreference("IsStoringMemberActivationCode", storing);
                phone.Action("SaveMemberActivationCodeToDevice", "ABC123");
                // The code is added to the login URL's query only when the storing flag was saved
                // as true.
                Assert.Equal(storing, phone.Action("RedirectToLoginScreen").Contains("&memberActivationCode=ABC123"));
            }
        }

        /// <summary>
        /// Rows: the stored PIN succeeds; a wrong PIN, an empty PIN, or any PIN after
        /// PinUnlockDisable fails.
        /// </summary>
        [Theory]
        [InlineData("1234", false, "Success")]
        [InlineData("4321", false, "Fail")]
        [InlineData("", false, "Fail")]
        [InlineData("1234", true, "Fail")]
        public void Pin_unlock_succeeds_only_with_the_stored_pin(string pin, bool disable, string expected)
        {
            using (var phone = new Phone())
            {
                Assert.Contains(Said("PinUnlockEnable", "Success"), phone.Action("PinUnlockEnable", "1234"));
                if (disable)
                {
                    Assert.Contains(Said("PinUnlockDisable", "Success"), phone.Action("PinUnlockDisable"));
                }
                Assert.Contains(Said("PinUnlockRequest", expected), phone.Action("PinUnlockRequest", pin));
            }
        }

        [Fact]
        public void Biometric_unlock_is_enabled_through_the_prompt_and_unlocks_until_disabled()
        {
            using (var phone = new Phone())
            {
                phone.Action("WebViewReady");
                // With no status set by the test, the sensor counts as usable.
                Assert.Contains(Reply("BiometricUnlockSupported", "true"), phone.Action("BiometricUnlockSupported"));
                // keepMeLogin and a PIN are set first; the last test below shows that biometric
                // login needs both.
                phone.Action("OfflineMode_Request", KeepMeLogin);
                phone.Action("PinUnlockEnable", "1234");
                Assert.Contains("Biometric prompt: Verify Biometric", phone.Action("BiometricUnlockEnable"));
                // Answering the prompt with "ok" completes the enable request.
                Assert.Contains(Said("BiometricUnlockEnable", "Success"), phone.Do(() => Device.Biometric("ok")));
                Assert.Contains(Reply("BiometricUnlockIsEnable", "true"), phone.Action("BiometricUnlockIsEnable"));
                Assert.Contains("Biometric prompt", phone.Action("BiometricUnlockRequest"));
                Assert.Contains(Said("BiometricUnlockRequest", "Success"), phone.Do(() => Device.Biometric("ok")));
                Assert.Contains("Activity starts: android.settings.SETTINGS", phone.Action("BiometricUnlockRedirectSetting"));
                // Returns from the opened settings screen.
                phone.Do(Device.Back);
                Assert.Contains(Said("BiometricUnlockDisable", "Success"), phone.Action("BiometricUnlockDisable"));
                Assert.Contains(Reply("BiometricUnlockIsEnable", "false"), phone.Action("BiometricUnlockIsEnable"));
                // Once disabled, a request shows no prompt.
                Assert.DoesNotContain("Biometric prompt", phone.Action("BiometricUnlockRequest"));
            }
        }

        // answer null: the phone has no usable sensor (BIOMETRIC_ERROR_NO_HARDWARE), so no prompt.
        [Theory]
        [InlineData("cancel", "Cancel")]
        [InlineData("lockout", "BiometricLockout")]
        [InlineData("none", "NoBiometrics")]
        [InlineData(null, "NoBiometrics")]
        public void Biometric_enable_not_confirmed_answers_why_and_saves_nothing(string answer, string expected)
        {
            // BiometricStatus is static, so finally resets it even when an assert fails.
            try
            {
                using (var phone = new Phone())
                {
                    phone.Action("WebViewReady");
                    phone.Action("OfflineMode_Request", KeepMeLogin);
                    phone.Action("PinUnlockEnable", "1234");
                    Device.BiometricStatus = answer == null ? 12 : 0;
                    // Both outputs are joined, so the reply is found whether it comes from the
                    // enable call or from the prompt's answer.
                    var shown = phone.Action("BiometricUnlockEnable") + phone.Do(() => Device.Biometric(answer));
                    Assert.Contains(Said("BiometricUnlockEnable", expected), shown);
                    // Reset before the check, so the false reply comes from nothing having been
                    // saved rather than from a missing sensor.
                    Device.BiometricStatus = 0;
                    Assert.Contains(Reply("BiometricUnlockIsEnable", "false"), phone.Action("BiometricUnlockIsEnable"));
                }
            }
            finally
            {
                Device.BiometricStatus = 0;
            }
        }

        /// <summary>
        /// Only the first row meets all four needs; each other row takes one away.
        /// </summary>
        [Theory]
        [InlineData(true, "true", true, "1234", true)]
        [InlineData(false, "true", true, "1234", false)]
        [InlineData(true, "false", true, "1234", false)]
        [InlineData(true, "true", false, "1234", false)]
        [InlineData(true, "true", true, null, false)]
        public void Biometric_login_needs_the_sensor_keep_me_login_biometric_unlock_and_a_pin(bool sensor, string keepMeLogin, bool biometric, string pin, bool expected)
        {
            try
            {
                using (var phone = new Phone())
                {
                    phone.Action("WebViewReady");
                    phone.Action("OfflineMode_Request", KeepMeLogin.Replace("true", keepMeLogin));
                    if (pin != null)
                    {
                        phone.Action("PinUnlockEnable", pin);
                    }
                    if (biometric)
                    {
                        phone.Action("BiometricUnlockEnable");
                        phone.Do(() => Device.Biometric("ok"));
                    }
                    // Set after enabling, so enabling always runs with a usable sensor, and only
                    // the later check and request see its loss.
                    Device.BiometricStatus = sensor ? 0 : 12;
                    Assert.Contains(Reply("BiometricUnlockIsEnable", expected ? "true" : "false"), phone.Action("BiometricUnlockIsEnable"));
                    // The prompt appears exactly when the check answered true.
                    Assert.Equal(expected, phone.Action("BiometricUnlockRequest").Contains("Biometric prompt"));
                }
            }
            finally
            {
                Device.BiometricStatus = 0;
            }
        }
    }
}
