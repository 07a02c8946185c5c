// The offline mode job: the package download, the local web server while offline, network changes
// and the OfflineMode_Request store.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using Android.Host;
using JalnoTec.Core.Settings;
using JalnoTec.Core.Supports;
using Xunit;

namespace JalnoTec.Tests
{
    /// <summary>
    /// Each test starts its own Phone. Dispose clears the static OfflineNotificationStack so that
    /// queued notices do not carry over to the next test.
    /// </summary>
    public class OfflineTests : IDisposable
    {
        /// <summary>
        /// The address at which the tests expect the local offline web server.
        /// </summary>
        const string Local = "http://127.0.0.1:8000/";
        static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(5) };

        public void Dispose()
        {
            StateSettings.OfflineNotificationStack.Clear();
        }

        /// <summary>
        /// Reads a stored value synchronously; null when no row exists.
        /// </summary>
        static string Stored(string key, string group) => new LocalDatabase().GetStoreByKeyAndGroupAsync(key, group).Result?.Value;

        static string Version() => Stored("version", AppConfiguration.OfflineMode.Group.Package);

        static string Get(string url) => Client.GetStringAsync(url).Result;

        // Pumps the phone's main queue until done (the downloads answer through it).
        static void WaitFor(Phone phone, Func<bool> done)
        {
            for (var i = 0; i < 50 && !done(); i++)
            {
                phone.Do(() => { });
            }
            Assert.True(done());
        }

        // An online start that has downloaded the package; the page is ready.
        static Phone Downloaded()
        {
            // Waits until version "1" is stored and index.html is unpacked. WebViewReady then
            // tells the app that the page can take notices.
            var phone = new Phone();
            WaitFor(phone, () => Version() == "1" && File.Exists(Path.Combine(AppConfiguration.OfflineMode.WebFolder, "index.html")));
            phone.Action("WebViewReady");
            return phone;
        }

        [Fact]
        public void The_page_takes_the_device_offline_onto_the_downloaded_site()
        {
            using (var phone = Downloaded())
            {
                // The package file, named by its version, stays in the Package folder after
                // unpacking.
                Assert.True(File.Exists(Path.Combine(AppConfiguration.OfflineMode.Package, "1")));
                // The page is already ready, so going offline sends the notice at once.
                Assert.Contains("{\"kind\":\"DEVICE_GOES_OFFLINE\",\"value\":true}", phone.Do(() => Device.SetOnline(false)));
                // The page's reply makes the app load the local site with mode=offline.
                Assert.Contains("WebView loads " + Local + "?mode=offline&", phone.Action("DEVICE_GOES_OFFLINE", "true"));
                Assert.Contains("JalnoTec (offline)", Get(Local));
                Assert.Contains("document.title = \"JalnoTec offline\";", Get(Local + "app.js"));
                // A false reply makes the app load nothing.
                Assert.DoesNotContain("WebView loads", phone.Action("DEVICE_GOES_OFFLINE", "false"));
                Assert.Contains("WebView loads " + Phone.Backend + "/?mode=online&", phone.Do(() => Device.SetOnline(true)));
            }
        }

        [Theory]
        [InlineData("", false)]
        [InlineData("--OfflineVersion 2", true)]
        public void A_start_again_downloads_only_a_new_version(string backend, bool downloads)
        {
            string data;
            using (var phone = Downloaded())
            {
                // Data carries the first phone's stored state into the second start.
                data = phone.Data;
                // Once the package file is deleted, a file in the folder afterwards shows that the
                // second start downloaded a new one.
                File.Delete(Path.Combine(AppConfiguration.OfflineMode.Package, "1"));
            }
            var endpoint = backend == "" ? Phone.Backend : Phone.StartBackend(backend);
            using (var phone = new Phone(endpoint: endpoint, data: data))
            {
                // Waits for the version check to set OfflinePackage.Version and allows a second
                // for a download to start before the stored version is checked.
                WaitFor(phone, () => !string.IsNullOrEmpty(OfflinePackage.Version));
                Thread.Sleep(1000);
                WaitFor(phone, () => Version() == (downloads ? "2" : "1"));
                Assert.Equal(downloads, Directory.GetFiles(AppConfiguration.OfflineMode.Package).Length > 0);
            }
        }

        [Fact]
        public void An_offline_start_serves_the_package_or_cannot_connect_without_one()
        {
            string data;
            using (var phone = Downloaded())
            {
                data = phone.Data;
            }
            // An offline start with the stored package serves it on the local server; a file it
            // lacks gets 404.
            using (var phone = new Phone(online: false, data: data))
            {
                Assert.Contains("WebView loads " + Local + "?mode=offline&", phone.Shown);
                Assert.Contains("JalnoTec (offline)", Get(Local + "index.html"));
                Assert.Equal(HttpStatusCode.NotFound, Client.Send(new HttpRequestMessage(HttpMethod.Get, Local + "missing.png")).StatusCode);
                Assert.Contains("\"callback\":\"GetOfflineStatus\",\"data\":true", phone.Action("GetOfflineStatus"));
            }
            // Without stored data there is no package, so a dialog is shown and no page loads;
            // Exit leads to the home screen.
            using (var phone = new Phone(online: false))
            {
                Assert.Contains("Dialog: Could not connect. | Unable to establish a connection to JalnoTec. | [Exit]", phone.Shown);
                Assert.DoesNotContain("WebView loads", phone.Shown);
                Assert.Contains("Home screen", phone.Do(() => Device.PressDialogButton("Exit")));
            }
        }

        // The notice waits on the page's WebViewReady; a reconnect loads the site again online.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Network_changes_reach_the_page_once_it_is_ready(bool readyFirst)
        {
            using (var phone = new Phone())
            {
                var notice = "{\"kind\":\"DEVICE_GOES_OFFLINE\",\"value\":true}";
                // When WebViewReady comes first, the notice goes out with SetOnline. Otherwise it
                // is held and sent with the later WebViewReady.
                if (readyFirst)
                {
                    phone.Action("WebViewReady");
                }
                Assert.Equal(readyFirst, phone.Do(() => Device.SetOnline(false)).Contains(notice));
                Assert.Equal(!readyFirst, phone.Action("WebViewReady").Contains(notice));
                Assert.Contains("\"callback\":\"GetOfflineStatus\",\"data\":true", phone.Action("GetOfflineStatus"));

                // Reconnecting loads the back-end site with mode=online, and the offline status
                // turns false.
                Assert.Contains("WebView loads " + Phone.Backend + "/?mode=online&", phone.Do(() => Device.SetOnline(true)));
                Assert.Contains("\"callback\":\"GetOfflineStatus\",\"data\":false", phone.Action("GetOfflineStatus"));
            }
        }

        [Theory]
        [InlineData("{\"Action\":\"GET\",\"Kind\":\"profile\"}", "{\"status\":200,\"data\":\"{\\\"name\\\":\\\"Ann\\\"}\"}")]
        [InlineData("{\"Action\":\"GET\",\"Kind\":\"missing\"}", "{\"status\":200,\"data\":\"{}\"}")]
        [InlineData("{\"Action\":\"DELETE\",\"Kind\":\"profile\"}", "{\"status\":200,\"data\":\"1\"}")]
        [InlineData("{\"Action\":\"GET\",\"Kind\":", "{\"status\":500,\"data\":\"\"}")]
        public void OfflineMode_Request_keeps_the_page_data_in_the_api_group(string request, string answer)
        {
            using (var phone = new Phone())
            {
                phone.Action("OfflineMode_Request", "{\"Action\":\"POST\",\"Kind\":\"profile\",\"Data\":\"{\\\"name\\\":\\\"Ann\\\"}\"}");
                Assert.Equal("{\"name\":\"Ann\"}", Stored("profile", "api"));

                Assert.Contains("\"callback\":\"OfflineMode_Request\",\"data\":" + answer, phone.Action("OfflineMode_Request", request));
                // Only the DELETE case removes the row written by the POST.
                Assert.Equal(request.Contains("DELETE"), Stored("profile", "api") == null);
            }
        }
    }
}
