// Test helper: a phone on the Android stand-in running the app from its start, as the host
// example does, with the back-end replacement on 127.0.0.1.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Android.Host;
using JalnoTec.Core.Settings;
using JalnoTec.Core.Supports;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JalnoTec.Tests
{
    public sealed class Phone : IDisposable
    {
        static readonly Lazy<string> backend = new Lazy<string>(() => StartBackend(""));
        readonly StringWriter screen = new StringWriter();
        readonly TextWriter console = Console.Out;

        public string Data { get; }

        // The back-end replacement's address (started once for the test run).
        public static string Backend => backend.Value;

        // region: saved before the start (null: none). endpoint: where the app's REST calls go.
        // online: the network at the start. data: an earlier phone's Data, to start the app again.
        public Phone(string region = "au", string endpoint = null, bool online = true, string data = null)
        {
            Data = data ?? Directory.CreateTempSubdirectory("jalnotec-phone-").FullName;
            foreach (var key in new[] { "au", "gb" })
            {
                AppConfiguration.REST_SERVICE_ENDPOINT[key] = endpoint ?? Backend;
            }
            var files = Path.Combine(Data, "files");
            AppConfiguration.OfflineMode.DbFolder = Path.Combine(files, "offline.db3");
            AppConfiguration.OfflineMode.WebFolder = Path.Combine(files, "offline", "web");
            AppConfiguration.OfflineMode.Package = Path.Combine(files, "offline", "package");
            AppConfiguration.OfflineMode.AppStartup = true;
            // A new process each start: the statics the app keeps per process start empty.
            StateSettings.REGION_NAME = "";
            OfflinePackage.Version = null;
            JalnoTec.Core.Constants.Constants.IS_SCREEN_SIZE_SUPPORTED = true;
            JalnoTec.Core.Constants.Global.APP_NOTIFICATION_READY = false;
            JalnoTec.Core.Constants.Global.CURRENT_SCREEN = "";
            StateSettings.QueueNotification.Clear();
            Directory.CreateDirectory(files);
            if (region != null)
            {
                Region.SetSelectedRegion(region);
            }
            Console.SetOut(screen);
            Device.Start(typeof(JalnoTec.Droid.MainActivity).Assembly, Data, online);
            Os.Pump();
        }

        // All the phone has shown so far.
        public string Shown => screen.ToString();

        // The page's script calls pushCustomAction("<id>||||||<requestId>||||||<data>").
        public string Action(string id, string data = "", string requestId = "1")
        {
            var before = screen.ToString().Length;
            Screen.Js("pushCustomAction", id + "||||||" + requestId + "||||||" + data);
            Os.Pump();
            return screen.ToString().Substring(before);
        }

        // Runs a host step, then the main queue; returns what it showed.
        public string Do(Action step)
        {
            var before = screen.ToString().Length;
            step();
            Os.Pump();
            return screen.ToString().Substring(before);
        }

        public void Dispose()
        {
            Console.SetOut(console);
        }

        // Starts a back-end replacement with these settings (e.g. "--MinimumVersion 9.0").
        public static string StartBackend(string settings) => StartStub("Backend", settings);

        // Starts the web stub stubs/<project> on a free local port; returns its address once it listens.
        public static string StartStub(string project, string settings)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs", project, "bin",
                new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/')).Parent.Name, "net10.0", project + ".dll"));
            var url = $"http://127.0.0.1:{port}";
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --urls {url} {settings}")
            {
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(dll)
            });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => process.Kill();
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    using (var client = new TcpClient("127.0.0.1", port))
                    {
                        return url;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("The stub did not start: " + dll);
        }
    }
}
