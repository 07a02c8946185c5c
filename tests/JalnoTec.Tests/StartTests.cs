// The start job: splash, region chooser or saved region, config check, site load.
using System;
using System.Diagnostics;
using System.IO;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Widget;
using JalnoTec.Droid;
using JalnoTec.Droid.Settings;
using Xunit;

namespace JalnoTec.Tests
{
    /// <summary>
    /// Every test starts its own Phone in a using block, so each run is disposed before the next.
    /// Results are checked only through the text the phone reports (Shown, or what Do and Action
    /// return) and through static Device and Screen state.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void Saved_region_loads_the_site_with_the_device_query_string()
        {
            using (var phone = new Phone())
            {
                // A saved region is expected to skip the chooser and load the back end's root with
                // mode=online&brand=jalnotec. The first start also carries isFirstTime=true
                // further along the same query string.
                Assert.Contains("WebView loads " + Phone.Backend + "/?mode=online&brand=jalnotec", phone.Shown);
                Assert.Contains("&isFirstTime=true", phone.Shown);
                phone.Action("WebViewReady");
                phone.Action("UpdateScreen", "/home");
                // Back on /home only works once the page has said WebViewReady and reported its
                // screen. It is expected to ask for confirmation rather than close.
                Assert.Contains("Are you sure you want to exit?", phone.Do(Device.Back));
            }
        }

        [Fact]
        public void No_region_shows_the_chooser_and_au_goes_on_to_the_site()
        {
            // With region null the app must hold the site back (no "WebView loads") until a region
            // button is clicked. Here the Australia button is clicked.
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
            // A back end started with a minimum version of 9.0 is expected to trigger the update
            // prompt instead of loading the site.
            using (var phone = new Phone(endpoint: Phone.StartBackend("--MinimumVersion 9.0")))
            {
                Assert.Contains("Update Required", phone.Shown);
                Assert.Contains("A new version of the app is available.", phone.Shown);
            }
            // With no back end answering at this endpoint, start is expected to end in the
            // connection error, not the update prompt.
            using (var phone = new Phone(endpoint: "http://127.0.0.1:9"))
            {
                Assert.Contains("Could not connect.", phone.Shown);
                Assert.DoesNotContain("Update Required", phone.Shown);
            }
        }
    
        /// <summary>
        /// A saved "star" label maps to its own colour. An unknown name, or no saved name at all,
        /// falls back to background_jalnotec.
        /// </summary>
        [Theory]
        [InlineData("star", "background_star")]
        [InlineData("unknown", "background_jalnotec")]
        [InlineData(null, "background_jalnotec")]
        public void Splash_frame_has_the_saved_white_label_colour(string whiteLabel, string colour)
        {
            string data;
            // The first phone only exists to create a data directory and write the whiteLabelName
            // preference into it while it is running. The second phone is then started on that
            // same directory so its splash reads the saved value.
            using (var first = new Phone())
            {
                data = first.Data;
                if (whiteLabel != null)
                {
                    Preferences.GetInstance(Device.Current).SaveStringPreference("whiteLabelName", whiteLabel);
                }
            }
            using (var phone = new Phone(data: data))
            {
                var frame = Device.Current.FindViewById(Resource.Id.fl_splashscreen_final_frame);
                var expected = Device.Current.Resources.GetColor(AppResources.IdOf("color", colour));
                // Colours are compared as ARGB integers taken from the splash frame's
                // ColorDrawable background.
                Assert.Equal(expected.ToArgb(), ((ColorDrawable)frame.Background).Color.ToArgb());
            }
        }

        [Fact]
        public void Declining_a_region_closes_the_app()
        {
            using (var phone = new Phone(region: null))
            {
                // The activity is captured before the click so its IsFinishing can be checked
                // after declining.
                var activity = Device.Current;
                phone.Do(() => Screen.Click(AppResources.IdOf("btn_no_region")));
                Assert.True(activity.IsFinishing);
                Assert.DoesNotContain("WebView loads", phone.Shown);
            }
        }

        // 230 dp is over 27.5 % of a phone's 1080 pixels, so the side menu takes 180 dp.
        [Fact]
        public void The_side_menu_takes_the_medium_width_on_a_phone()
        {
            using (var phone = new Phone())
            {
                // The cast truncates, so the expected width is whole pixels.
                Assert.Equal((int)(180 * Screen.Density), ((MainActivity)Device.Current).layoutScreen.GetSideMenuWidth());
            }
        }

        [Fact]
        public void A_screen_under_240_pixels_wide_is_not_supported()
        {
            // Screen.Width is static and shared by all tests. It is saved here and restored in the
            // finally block, so a failing assertion cannot leave later phones on a 200-pixel
            // screen.
            var width = Screen.Width;
            Screen.Width = 200;
            try
            {
                using (var phone = new Phone())
                {
                    var main = (MainActivity)Device.Current;
                    // The unsupported-screen message is expected to be the last child added to
                    // flMain. The region chooser and the site must not appear at all.
                    var text = (TextView)main.flMain.GetChildAt(main.flMain.ChildCount - 1);
                    Assert.StartsWith("You need a device with a larger screen", text.Text);
                    Assert.DoesNotContain("[Australia]", phone.Shown);
                    Assert.DoesNotContain("WebView loads", phone.Shown);
                }
            }
            finally
            {
                Screen.Width = width;
            }
        }
    
        [Fact]
        public void Host_example_starts_the_app_and_plays_the_person()
        {
            // The host DLL is found by climbing from the test output to the stubs tree. It reuses
            // the name of the directory above the test output directory as the build configuration
            // folder under bin.
            var host = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/AndroidHost/bin",
                new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/')).Parent.Name, "net10.0/AndroidHost.dll"));
            // A new empty data directory means no saved region, so the host is expected to show
            // the chooser that the scripted click answers.
            var data = Directory.CreateTempSubdirectory("jalnotec-host-").FullName;
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{host}\" --backend {Phone.Backend} --data {data}")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            process.StandardInput.WriteLine("screen");
            process.StandardInput.WriteLine("click btn_au_region");
            // Closing stdin ends the command script so the host can finish. All output is read
            // before WaitForExit so a full redirected pipe cannot block the child.
            process.StandardInput.Close();
            var shown = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            Assert.Contains("Button #btn_au_region \"Australia\"", shown);
            Assert.Contains("WebView loads " + Phone.Backend + "/?mode=online", shown);
        }
    }
}
