// The host example: does what the Android host does for the app on the Android stand-in. Sets the
// application up, starts the MainLauncher activity through its lifecycle, then plays the host's
// part for the commands read from standard input, one a line, pumping the main queue after each.
//   dotnet run --project stubs/AndroidHost -- [--backend http://127.0.0.1:5080] [--data DIR]
//       [--screen WIDTHxHEIGHT] [--country au|gb|..] [--sdk LEVEL] [--biometric none]
//       [--network online|offline] [--resolve NAME=127.0.0.1:PORT,...]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Host;
using JalnoTec.Core.Settings;

static class Program
{
    static readonly System.Net.Http.HttpClient browser = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false });

    static int Main(string[] args)
    {
        var options = new Dictionary<string, string>();
        for (var i = 0; i + 1 < args.Length; i += 2)
        {
            options[args[i].TrimStart('-')] = args[i + 1];
        }
        if (options.TryGetValue("backend", out var backend))
        {
            // Points the app's REST endpoints, production placeholders by default, at this machine.
            foreach (var region in AppConfiguration.REST_SERVICE_ENDPOINT.Keys.ToList())
            {
                AppConfiguration.REST_SERVICE_ENDPOINT[region] = backend;
            }
        }
        if (options.TryGetValue("screen", out var screen))
        {
            var size = screen.Split('x');
            Screen.Width = int.Parse(size[0]);
            Screen.Height = int.Parse(size[1]);
        }
        if (options.TryGetValue("country", out var country))
        {
            Device.Country = country;
        }
        if (options.TryGetValue("biometric", out var biometric) && biometric == "none")
        {
            Device.BiometricStatus = 12; // BIOMETRIC_ERROR_NO_HARDWARE: a phone without a sensor
        }
        if (options.TryGetValue("resolve", out var resolve))
        {
            // Host names the app calls (e.g. the pharmacy logo's) that the phone finds on this machine.
            foreach (var pair in resolve.Split(',').Select(p => p.Split('=', 2)))
            {
                Device.Hosts[pair[0]] = pair[1];
            }
        }
        if (options.TryGetValue("sdk", out var sdk))
        {
            Android.OS.Build.VERSION.SdkInt = (Android.OS.BuildVersionCodes)int.Parse(sdk);
        }
        var data = options.TryGetValue("data", out var folder) ? folder : Path.Combine(Path.GetTempPath(), "jalnotec-device");

        Device.Start(typeof(JalnoTec.Droid.MainActivity).Assembly, data, !options.TryGetValue("network", out var network) || network != "offline");
        Os.Pump();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            var rest = words.Length > 1 ? words[1] : "";
            try
            {
                if (!Run(words[0], rest))
                {
                    Os.Show("unknown command: " + line);
                }
            }
            catch (Exception ex)
            {
                Os.Show("host: " + ex.Message);
            }
            Os.Pump();
        }
        return 0;
    }

    static void Describe(Android.Views.View view, string indent)
    {
        if (view == null || view.Visibility != Android.Views.ViewStates.Visible)
        {
            return;
        }
        var name = view.Id > 0 ? " #" + AppResources.NameOf(view.Id) : "";
        var colour = view.Background is Android.Graphics.Drawables.ColorDrawable c ? " colour #" + c.Color.ToArgb().ToString("X8") : "";
        var text = view is Android.Widget.TextView t && !string.IsNullOrEmpty(t.Text) ? " \"" + t.Text + "\"" : "";
        if (name + colour + text != "")
        {
            Os.Show(indent + view.GetType().Name + name + colour + text);
        }
        if (view is Android.Views.ViewGroup group)
        {
            for (var i = 0; i < group.ChildCount; i++)
            {
                Describe(group.GetChildAt(i), indent + "  ");
            }
        }
    }

    static bool Run(string command, string rest)
    {
        var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (command)
        {
            case "js":
                var result = Screen.Js(words[0], rest.Substring(words[0].Length).TrimStart());
                if (result != null)
                {
                    Os.Show("js returns: " + result);
                }
                return true;
            case "click":
                if (!Screen.Click(AppResources.IdOf(rest)))
                {
                    Os.Show("no view " + rest + " is shown");
                }
                return true;
            case "dialog":
                if (!Device.PressDialogButton(rest))
                {
                    Os.Show("no dialog button " + rest);
                }
                return true;
            case "back":
                Device.Back();
                return true;
            case "pause":
                Device.Pause();
                return true;
            case "resume":
                Device.Resume();
                return true;
            case "restart":
                Device.Restart();
                return true;
            case "online":
            case "offline":
                Device.SetOnline(command == "online");
                return true;
            case "alarms":
                foreach (var alarm in Device.Alarms())
                {
                    Os.Show("alarm " + alarm);
                }
                return true;
            case "fire":
                Os.Show("alarms fired: " + Device.FireDueAlarms(words.Length > 0 ? DateTime.Parse(rest) : (DateTime?)null));
                return true;
            case "boot":
                Device.Boot();
                return true;
            case "tapnotification":
                Device.TapNotification(int.Parse(rest));
                return true;
            case "tap":
                // tap key=value ... [data=<uri>]: a notification's or a link's intent.
                var extras = words.Select(w => w.Split('=', 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : "");
                extras.Remove("data", out var uri);
                Device.Tap(extras, uri);
                return true;
            case "result":
                Device.Result(int.Parse(words[0]), words.Length > 1 && words[1] == "ok");
                return true;
            case "permit":
                Device.Permit(words[0], words.Length > 1 && words[1] == "yes");
                return true;
            case "biometric":
                Device.Biometric(rest);
                return true;
            case "scan":
                Device.Scan(rest);
                return true;
            case "photo":
                Device.Photo(rest);
                return true;
            case "choose":
                // choose <accept types> [capture]: the person taps the page's file input.
                Screen.ChooseFile(words[0], words.Length > 1 && words[1] == "capture");
                return true;
            case "location":
                Device.Location(double.Parse(words[0]), double.Parse(words[1]));
                return true;
            case "battery":
                // battery exempt|restricted: the app's battery-optimisation setting.
                Device.IgnoringBatteryOptimizations = rest == "exempt";
                return true;
            case "screen":
                // What the person sees on the app's screen: each shown view with an id, a colour or text.
                Describe(Device.Current?.Window.DecorView, "");
                return true;
            case "browser":
                // The person goes through the page in the browser tab on top, following its redirects;
                // one to another scheme (the app's sign-in redirect) opens as a tapped link does.
                var page = Device.OtherAppPage;
                if (page == null)
                {
                    Os.Show("no browser tab is open");
                }
                while (page != null && page.StartsWith("http"))
                {
                    var answer = browser.GetAsync(page).Result;
                    Os.Show("Browser shows " + page + ": " + (int)answer.StatusCode + " " + (answer.Headers.Location?.ToString() ?? answer.Content.ReadAsStringAsync().Result));
                    page = answer.Headers.Location?.ToString();
                }
                if (page != null)
                {
                    Device.Tap(null, page);
                }
                return true;
            case "package":
                // package <name> <version>|off|none: an app is installed at that version, turned off or removed.
                Device.DisabledPackages.Remove(words[0]);
                if (words[1] == "off")
                {
                    Device.DisabledPackages.Add(words[0]);
                }
                else if (words[1] == "none")
                {
                    Device.InstalledPackages.Remove(words[0]);
                }
                else
                {
                    Device.InstalledPackages[words[0]] = words[1];
                }
                return true;
            case "touch":
                // touch x1 y1 x2 y2: a finger drags across the screen (same points: a tap).
                var p = words.Select(float.Parse).ToArray();
                Screen.Touch(p[0], p[1], p[2], p[3]);
                return true;
            case "keyboard":
                Screen.Keyboard(rest == "show");
                return true;
            case "wait":
                Os.Pump(int.Parse(rest));
                return true;
            case "link":
                Screen.Navigate(rest);
                return true;
        }
        return false;
    }
}
