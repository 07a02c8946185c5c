// The page's other actions: rate app, rich message, pharmacy logo, time zone, reskin, links out,
// back key, touch and scroll, keyboard, video, reload and the front-end version check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Android.Host;
using JalnoTec.Droid.Settings;
using Xunit;

namespace JalnoTec.Tests
{
    /// <summary>
    /// Each test starts its own Phone, which is the app running from its start on a fresh data
    /// folder with the back-end replacement. Each assert checks only the text that one page action
    /// or host step added to the screen output, because Action and Do return just the slice written
    /// since their call.
    /// </summary>
    public class PageActionsTests
    {
        /// <summary>
        /// Checked as a substring, so any package id after "id=" matches.
        /// </summary>
        const string Store = "VIEW market://details?id=";
        const string Review = "In-app review: the Google Play rating card";

        /// <summary>
        /// Sends WebViewReady as the page's first call, so the actions that follow reach a page the
        /// app treats as loaded.
        /// </summary>
        static Phone Ready()
        {
            var phone = new Phone();
            phone.Action("WebViewReady");
            return phone;
        }

        /// <summary>
        /// The flags go in as quoted strings, and C# writes a bool as "True" or "False". For
        /// example, Rate(phone, true, false) sends
        /// {"isInAppReviewEnabled":"True","isTriggeredByUser":"False"}. The doubled braces give
        /// literal braces in the interpolated string.
        /// </summary>
        static string Rate(Phone phone, bool enabled, bool byUser) =>
            phone.Action("RateApp", $"{{\"isInAppReviewEnabled\":\"{enabled}\",\"isTriggeredByUser\":\"{byUser}\"}}");

        /// <summary>
        /// Trace: the first automatic request shows the card, and the second one right after does
        /// not. A user request shows it anyway. Once the saved timestamp is moved back, an
        /// automatic request shows it again.
        /// </summary>
        [Fact]
        public void RateApp_reviews_in_app_once_in_180_days_unless_the_user_asks()
        {
            using (var phone = Ready())
            {
                Assert.Contains(Review, Rate(phone, true, false));
                Assert.DoesNotContain(Review, Rate(phone, true, false));
                Assert.Contains(Review, Rate(phone, true, true));
                // Saves local-time ticks from 181 days ago, one day past the window, under the key
                // the app reads, so the next automatic request is due again.
                Preferences.GetInstance(Device.Current).SaveLongPreference("LastPopupShownTimestampKey", DateTime.Now.AddDays(-181).Ticks);
                Assert.Contains(Review, Rate(phone, true, false));
            }
        }

        /// <summary>
        /// Rows (enabled, byUser, online → store): disabled and asked opens the store; disabled and
        /// not asked does not; enabled but offline opens it because the review cannot run.
        /// </summary>
        [Theory]
        [InlineData(false, true, true, true)]
        [InlineData(false, false, true, false)]
        [InlineData(true, false, false, true)]
        public void RateApp_opens_the_store_page_when_disabled_and_asked_or_the_review_fails(bool enabled, bool byUser, bool online, bool store)
        {
            using (var phone = Ready())
            {
                // Inside Do, so the main queue runs after the network state changes and before the
                // rate request.
                phone.Do(() => Device.SetOnline(online));
                var shown = Rate(phone, enabled, byUser);
                // Compares presence with the expected flag, so the second row also asserts that
                // the store is not opened.
                Assert.Equal(store, shown.Contains(Store));
            }
        }

        [Fact]
        public void Rate_app_dialog_buttons_open_facebook_and_the_store_or_close_it()
        {
            using (var phone = Ready())
            {
                // Clicks the view found under that resource id. The asserts below rely on it
                // returning false once the dialog is no longer showing.
                bool Click(string id) => Screen.Click(AppResources.IdOf(id));
                Assert.Contains("[Rate us on Google Play] | [No thanks]", phone.Action("PromptRateAppDialog"));
                Assert.Contains("VIEW https://www.facebook.com/jalnotec", phone.Do(() => Click("button_facebook")));
                // Leaves the opened page so the dialog's next button can be clicked.
                phone.Do(Device.Back);
                Assert.Contains(Store, phone.Do(() => Click("button_play")));
                phone.Do(Device.Back);
                // Outside Do, with no queue run. After the store link and Back, the ignore button
                // is not there to click.
                Assert.False(Click("button_ignore"));
                phone.Action("PromptRateAppDialog");
                // The dialog is opened again, and this time ignore is clicked; the next line shows
                // that the play button is then gone as well.
                phone.Do(() => Assert.True(Click("button_ignore")));
                Assert.False(Click("button_play"));
            }
        }

        [Fact]
        public void ShowRichMessage_shows_the_parts_split_on_three_dashes()
        {
            using (var phone = Ready())
            {
                // "Hello---Line one---Line two" splits into three parts: the first is the title,
                // and the other two are joined by a newline as the body, under an OK button.
                Assert.Contains("Dialog: Hello | Line one\nLine two | [OK]", phone.Action("ShowRichMessage", "Hello---Line one---Line two"));
            }
        }

        // A second call downloads again only when the name differs or the cached logo is gone.
        [Theory]
        [InlineData("pharmacy.png", false, false)]
        [InlineData("pharmacy.png", true, true)]
        [InlineData("pharmacy.png?v=2", false, true)]
        public void SavePharmacyLogoToCache_downloads_the_logo_once(string second, bool dropCache, bool downloads)
        {
            Device.Hosts["www.pharmacy-portal.example"] = new Uri(Phone.Backend).Authority;
            using (var phone = Ready())
            {
                // The cache keeps the logo under a fixed name, whatever name the page sends.
                var logo = Path.Combine(phone.Data, "cache", "pharmacyLogo.PNG");
                phone.Action("SavePharmacyLogoToCache", "pharmacy.png");
                // Yesterday's midnight is a write time that no download in this run can produce,
                // so any later change to it means the file was written again.
                var old = DateTime.Now.Date.AddDays(-1);
                File.SetLastWriteTime(logo, old);
                if (dropCache)
                {
                    File.Delete(logo);
                }
                phone.Action("SavePharmacyLogoToCache", second);
                // Rows: with the same name and the file kept, the time stays old. With the file
                // deleted, it is downloaded again. With "?v=2", the name differs, so it is
                // downloaded again.
                Assert.Equal(downloads, File.GetLastWriteTime(logo) != old);
                // In every row the preferences file ends up holding the name from the second call.
                Assert.Contains($"\"pharmacyLogoName\": \"{second}\"", File.ReadAllText(Path.Combine(phone.Data, "shared_prefs", "JalnoTecPreferences.json")));
            }
        }

        /// <summary>
        /// Rows (saved, expected second argument): a different zone gives 'true', an empty zone
        /// gives 'false', and null sends the device zone in upper case, which must cause no update
        /// call at all.
        /// </summary>
        [Theory]
        [InlineData("Nowhere/Else", "true")]
        [InlineData("", "false")]
        [InlineData(null, null)]
        public void Time_zone_check_updates_the_member_only_when_the_device_zone_differs(string saved, string error)
        {
            var zone = TimeZoneInfo.Local.Id;
            using (var phone = Ready())
            {
                // The action asks the page for its saved zone, naming the script function the page
                // should answer through.
                Assert.Contains("getLatestUserSpecifiedTimeZoneString(latestUserSpecifiedTimeZoneString)", phone.Action("PerformTimeZoneCheckAndPotentialUpdate"));
                // Plays the page's answer by calling that function directly with the saved zone.
                var shown = phone.Do(() => Screen.Js("getLatestUserSpecifiedTimeZoneString", saved ?? zone.ToUpperInvariant()));
                // Match.Value is "" when nothing matches, which is what the null row expects.
                // Otherwise, with saved "", it is UpdateTimeZoneForMember('<device
                // zone>','false');
                Assert.Equal(error == null ? "" : $"UpdateTimeZoneForMember('{zone}','{error}');", Regex.Match(shown, "UpdateTimeZoneForMember.*;").Value);
                Assert.Contains("Dialog: JalnoTec | We noticed", phone.Action("ShowTimeZoneChangeNotification"));
            }
        }

        [Fact]
        public void ForceReskin_takes_the_brand_colour_and_name_once()
        {
            using (var phone = Ready())
            {
                // Data is "name|||flag". With the flag true, the brand colour is applied and the
                // name is stored.
                Assert.Contains("Status bar colour #FF0E7981", phone.Action("ForceReskin", "blooms|||true"));
                Assert.Contains("\"whiteLabelName\":\"blooms\"", phone.Action("GetWhiteLabelName"));
                // The same name with the flag false leaves the status bar colour alone.
                Assert.DoesNotContain("Status bar colour", phone.Action("ForceReskin", "blooms|||false"));
            }
        }

        [Fact]
        public void AppInfo_and_isPhoneCapableDevice_answer_the_page()
        {
            using (var phone = Ready())
            {
                Assert.Contains("\"AppInfo\",\"data\":{\"appPlatform\":\"Android\"", phone.Action("AppInfo"));
                // Called directly rather than through Action, so the script function's return
                // value is compared as it is.
                Assert.Equal("true", Screen.Js("isPhoneCapableDevice", ""));
            }
        }

        [Theory]
        [InlineData("SpawnExternalUrl", "www.example.com/a", "VIEW http://www.example.com/a")]
        [InlineData("SpawnExternalUrl", "https://maps.google.com/?q=x", "MapsActivity android.intent.action.VIEW https://maps.google.com/?q=x")]
        [InlineData("SendEmail", "{\"email\":\"a@b.c\",\"subject\":\"Hi%20you\",\"content\":\"1%0D%0A2\"}", "SEND text/plain {android.intent.extra.EMAIL=[a@b.c], android.intent.extra.SUBJECT=Hi you, android.intent.extra.TEXT=1\n2}")]
        [InlineData("CallPhoneNumber", "0212345678", "DIAL tel:0212345678")]
        [InlineData("SpawnMap", "1 Main St", "MapsActivity android.intent.action.VIEW http://maps.google.com/maps?q=1 Main St&t=m")]
        [InlineData("SpawnMapDirections", "1 Main St|||-33.8|||151.2", "VIEW http://maps.google.com/maps?saddr=-33.8,151.2&daddr=1 Main St&t=m")]
        [InlineData("PlayTakeTheTourVideo", "", "VIEW https://app.example/videos/take-the-tour.mp4 video/* (for result 2002)")]
        [InlineData("LikeOnFacebook", "", "VIEW https://www.facebook.com/jalnotec")]
        [InlineData("ExitApp", "", "Home screen")]
        public void Links_out_start_the_other_app(string action, string data, string shown)
        {
            using (var phone = Ready())
            {
                Assert.Contains(shown, phone.Action(action, data));
            }
        }

        // Without the maps app a map opens as a plain link; without the store, the market's toasts.
        [Fact]
        public void Without_maps_or_the_store_the_map_is_a_plain_link_and_the_store_a_toast()
        {
            // Device.InstalledPackages is static and shared by every test, so a copy is kept for
            // the finally block to put the removed packages back.
            var installed = new Dictionary<string, string>(Device.InstalledPackages);
            try
            {
                Device.InstalledPackages.Remove("com.google.android.apps.maps");
                Device.InstalledPackages.Remove("com.android.vending");
                using (var phone = Ready())
                {
                    // Without the maps package, the same map URL starts as a plain activity
                    // instead of MapsActivity.
                    Assert.Contains("Activity starts: android.intent.action.VIEW http://maps.google.com/maps?q=1 Main St&t=m", phone.Action("SpawnMap", "1 Main St"));
                    // Disabled and asked by the user takes the store path, and without the store
                    // package it ends in a toast.
                    Assert.Contains("Toast: Couldn't launch the market", Rate(phone, false, true));
                    phone.Action("PromptRateAppDialog");
                    Assert.Contains("Toast: Google Play not found.", phone.Do(() => Screen.Click(AppResources.IdOf("button_play"))));
                }
            }
            finally
            {
                foreach (var package in installed)
                {
                    Device.InstalledPackages[package.Key] = package.Value;
                }
            }
        }

        /// <summary>
        /// Rows: on /pre-login, Back leaves the app for the home screen; on /medicine, it is handed
        /// to the page as a BackAction.
        /// </summary>
        [Theory]
        [InlineData("/pre-login", "Home screen")]
        [InlineData("/medicine", "\"kind\":\"BackAction\",\"value\":true")]
        public void Back_key_follows_the_screen_the_page_is_on(string screen, string shown)
        {
            using (var phone = Ready())
            {
                // Tells the app which route the page is showing; the Back handling depends on it.
                phone.Action("UpdateScreen", screen);
                Assert.Contains(shown, phone.Do(Device.Back));
            }
        }

        [Fact]
        public void Swipes_reach_the_page_and_touch_and_scroll_locks_hold()
        {
            using (var phone = Ready())
            {
                // Sent with request id "5" and no data. After it, a drag from (100,800) to
                // (100,400) reaches the page as a SwipeAction with its start and end points
                // written as doubles.
                phone.Action("SwipeAction", "", "5");
                var shown = phone.Do(() => Screen.Touch(100, 800, 100, 400));
                Assert.Contains("\"SwipeAction\",\"data\":{\"start\":{\"x\":100.0,\"y\":800.0},\"end\":{\"x\":100.0,\"y\":400.0}}", shown);
                Assert.Contains("WebView scrolled to 400", shown);
                phone.Action("DisableScroll");
                // After DisableScroll, the same drag still reports the position 400.
                Assert.Contains("WebView scrolled to 400", phone.Do(() => Screen.Touch(100, 800, 100, 400)));
                phone.Action("DisableTouch");
                // With touch disabled, the drag adds nothing at all to the output.
                Assert.Equal("", phone.Do(() => Screen.Touch(100, 800, 100, 400)));
                phone.Action("EnableTouch");
                // Once touch is enabled again, the same drag reports the position 800.
                Assert.Contains("WebView scrolled to 800", phone.Do(() => Screen.Touch(100, 800, 100, 400)));
            }
        }

        // A link to an outside site loads without the app's bridge; the app's own pages have it.
        [Fact]
        public void An_outside_page_cannot_call_the_app()
        {
            using (var phone = Ready())
            {
                phone.Do(() => Screen.Navigate("https://www.example.org/"));
                // Action calls pushCustomAction itself, and on an outside page that function does
                // not exist, so the call's script error is what shows.
                Assert.Contains("pushCustomAction is not a function", phone.Action("WebViewReload"));
                phone.Do(() => Screen.Navigate(Phone.Backend + "/home"));
                Assert.Contains("WebView reloads", phone.Action("WebViewReload"));
            }
        }

        [Fact]
        public void Keyboard_coming_and_going_is_told_to_the_page()
        {
            using (var phone = Ready())
            {
                // Each keyboard change is sent to the page as a KeyboardAction whose value object
                // carries the new state.
                Assert.Contains("KeyboardAction\",\"value\":{\"value\":true}", phone.Do(() => Screen.Keyboard(true)));
                Assert.Contains("KeyboardAction\",\"value\":{\"value\":false}", phone.Do(() => Screen.Keyboard(false)));
            }
        }

        [Fact]
        public void PlayVideo_floats_the_video_and_ForceCloseVideoPlayer_stops_it()
        {
            using (var phone = Ready())
            {
                Assert.Contains("Video plays android.resource://", phone.Action("PlayVideo", "beep|||x|||start.png|||end.png|||100|||80|||false|||false|||10|||20|||1"));
                Assert.Contains("Video stops android.resource://", phone.Action("ForceCloseVideoPlayer"));
            }
        }

        /// <summary>
        /// Trace: a reload action always reloads. A restart on /medicine does not reload. A restart
        /// on /home reloads, and the next restart on /home does not, so the reload happens once.
        /// </summary>
        [Fact]
        public void Reload_and_on_restart_a_new_front_end_reloads_the_listed_screens_once()
        {
            using (var phone = Ready())
            {
                Assert.Contains("WebView reloads", phone.Action("WebViewReload"));
                phone.Action("UpdateScreen", "/medicine");
                Assert.DoesNotContain("WebView reloads", phone.Do(Device.Restart));
                phone.Action("UpdateScreen", "/home");
                Assert.Contains("WebView reloads", phone.Do(Device.Restart));
                Assert.DoesNotContain("WebView reloads", phone.Do(Device.Restart));
            }
        }
    }
}
