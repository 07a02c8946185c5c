// The start job: splash, region chooser or saved region, config check, site load.
using System;
using Android.Host;
using Xunit;

namespace JalnoTec.Tests
{
    public class StartTests
    {
        [Fact]
        public void Saved_region_loads_the_site_with_the_device_query_string()
        {
            using (var phone = new Phone())
            {
                Assert.Contains("WebView loads " + Phone.Backend + "/?mode=online&brand=jalnotec", phone.Shown);
                Assert.Contains("&isFirstTime=true", phone.Shown);
                phone.Action("WebViewReady");
                phone.Action("UpdateScreen", "/home");
                Assert.Contains("Are you sure you want to exit?", phone.Do(Device.Back));
            }
        }

        [Fact]
        public void No_region_shows_the_chooser_and_au_goes_on_to_the_site()
        {
            using (var phone = new Phone(region: null))
            {
                Assert.DoesNotContain("WebView loads", phone.Shown);
                var shown = phone.Do(() => Screen.Click(AppResources.IdOf("btn_au_region")));
                Assert.Contains("WebView loads " + Phone.Backend + "/?mode=online", shown);
            }
        }

        [Fact]
        public void Unsupported_version_asks_for_an_update_and_no_back_end_cannot_connect()
        {
            using (var phone = new Phone(endpoint: Phone.StartBackend("--MinimumVersion 9.0")))
            {
                Assert.Contains("Update Required", phone.Shown);
                Assert.Contains("A new version of the app is available.", phone.Shown);
            }
            using (var phone = new Phone(endpoint: "http://127.0.0.1:9"))
            {
                Assert.Contains("Could not connect.", phone.Shown);
                Assert.DoesNotContain("Update Required", phone.Shown);
            }
        }
    }
}
