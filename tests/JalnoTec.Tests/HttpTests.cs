// Tests of the core library over real HTTP on 127.0.0.1: the offline web server and the back-end config check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using JalnoTec.Core.Services;
using JalnoTec.Core.Settings;
using JalnoTec.Core.Supports;
using Xunit;

namespace JalnoTec.Tests
{
    /// <summary>
    /// Builds a web folder holding index.html and css/site.css, puts secret.txt one level above it,
    /// then starts the offline server. TempDir.Dispose deletes it all.
    /// </summary>
    public class OfflineSite : TempDir
    {
        public string Web { get; }

        public OfflineSite()
        {
            Web = System.IO.Path.Combine(Path, "web");
            Directory.CreateDirectory(System.IO.Path.Combine(Web, "css"));
            File.WriteAllText(System.IO.Path.Combine(Web, "index.html"), "<p>home</p>");
            File.WriteAllText(System.IO.Path.Combine(Web, "css", "site.css"), "body{}");
            File.WriteAllText(System.IO.Path.Combine(Path, "secret.txt"), "secret");
            AppConfiguration.OfflineMode.WebFolder = Web;
            HttpListenerRxService.StartService();
        }
    }

    [Collection("Core statics")]
    public class OfflineServerTests : IClassFixture<OfflineSite>
    {
        /// <summary>
        /// Shared by the class. With no proxy, requests to the loopback address go straight to the
        /// server at the address the service reports.
        /// </summary>
        static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseProxy = false })
        {
            BaseAddress = HttpListenerRxService.GetIpAddress(),
            Timeout = TimeSpan.FromSeconds(5)
        };

        public OfflineServerTests(OfflineSite site)
        {
            // Each test sets WebFolder again, because other classes in the collection change the
            // same static, and it marks the device offline.
            AppConfiguration.OfflineMode.WebFolder = site.Web;
            StateSettings.IsConnectedInternet = false;
        }

        [Theory]
        [InlineData("/css/site.css", "body{}", "text/css")]
        [InlineData("/medicines/today", "<p>home</p>", "text/html")]
        public async Task Files_of_the_web_folder_are_served_while_offline(string path, string body, string type)
        {
            var response = await Client.GetAsync(path);
            Assert.Equal(body, await response.Content.ReadAsStringAsync());
            Assert.Equal(type, response.Content.Headers.ContentType.MediaType);
        }

        [Fact]
        public async Task A_path_outside_the_folder_gets_a_404()
        {
            // HttpClient would remove the "..", so the request is written by hand.
            using var tcp = new TcpClient();
            await tcp.ConnectAsync(IPAddress.Loopback, HttpListenerRxService.GetIpAddress().Port);
            var stream = tcp.GetStream();
            // A raw request whose path climbs out of the web folder. The server must answer 404
            // instead of returning secret.txt.
            await stream.WriteAsync(Encoding.ASCII.GetBytes("GET /../secret.txt HTTP/1.1\r\nHost: 127.0.0.1\r\n\r\n"));
            // Makes the test fail after 5 s instead of hanging if the server keeps the connection
            // open.
            using var timeout = new CancellationTokenSource(5000);
            Assert.StartsWith("HTTP/1.1 404 NotFound\r\n", await new StreamReader(stream).ReadToEndAsync(timeout.Token));
        }
    }

    [Collection("Core statics")]
    public class ConfigCheckTests : IDisposable
    {
        readonly HttpListener server = new HttpListener();
        /// <summary>
        /// Two free ports: backend gets a listener and closed gets none, so requests to closed fail
        /// to connect.
        /// </summary>
        readonly string backend = "http://127.0.0.1:" + FreePort() + "/";
        readonly string closed = "http://127.0.0.1:" + FreePort() + "/";
        /// <summary>
        /// Each GetConfigStatusEvent raised during a test, as (status, message).
        /// </summary>
        readonly List<(object, string)> events = new List<(object, string)>();

        /// <summary>
        /// xunit makes a new instance for each test, so this setup runs per test. The handler added
        /// here is removed in Dispose, so no instance collects another test's events.
        /// </summary>
        public ConfigCheckTests()
        {
            server.Prefixes.Add(backend);
            server.Start();
            StateSettings.IsConnectedInternet = true;
            OfflinePackage.Version = null;
            OfflinePackage.GetConfigStatusEvent += OnStatus;
        }

        public void Dispose()
        {
            OfflinePackage.GetConfigStatusEvent -= OnStatus;
            server.Close();
        }

        void OnStatus(object status, string message)
        {
            events.Add((status, message));
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // The chosen port is read before Stop. After that nothing holds it until the caller
            // binds it.
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Runs the check for the region with the back-end answering once; returns the request it got.
        string Check(string region, string gb, string au, string answer)
        {
            // Sets the gb and au endpoints and the region. A background task then serves one
            // request, records its method, path and body, and answers with the given JSON. The
            // result is null if no request came within 5 s.
            AppConfiguration.REST_SERVICE_ENDPOINT["gb"] = gb;
            AppConfiguration.REST_SERVICE_ENDPOINT["au"] = au;
            StateSettings.REGION_NAME = region;
            var request = Task.Run(async () =>
            {
                var context = await server.GetContextAsync();
                var seen = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " "
                    + new StreamReader(context.Request.InputStream).ReadToEnd();
                var bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes);
                context.Response.Close();
                return seen;
            });
            // The tuple is posted as JSON, so its fields appear under the names Item1 to Item3 in
            // the recorded body.
            new OfflinePackage().CheckVersion(Tuple.Create("jalnotec", "1.2.0", "Android"));
            return request.Wait(TimeSpan.FromSeconds(5)) ? request.Result : null;
        }

        [Fact]
        public void A_supported_version_takes_the_site_address_from_the_answer()
        {
            // Region gb points at backend, and au at the address with no listener.
            var request = Check("gb", backend, closed, "{\"Data\":[{\"Url\":\"http://127.0.0.1:9/site/\",\"Properties\":{\"supported\":\"1\"}}]}");

            Assert.Equal("POST /api/v1/config/appsettings {\"Item1\":\"jalnotec\",\"Item2\":\"1.2.0\",\"Item3\":\"Android\"}", request);
            Assert.Equal("http://127.0.0.1:9/site/", AppConfiguration.RELEASE_HOST_BASE_ADDRESS);
            Assert.Equal("http://127.0.0.1:9/site/", AppConfiguration.RELEASE_HOST_ADDRESS);
            Assert.Empty(events);
        }

        [Fact]
        public void An_unsupported_version_reports_the_message_of_the_au_fallback()
        {
            AppConfiguration.RELEASE_HOST_ADDRESS = "unchanged";
            // Region none has no endpoint of its own. The request still reaches backend through
            // the au entry, and the unsupported answer raises (false, message) while leaving the
            // address as it was.
            Check("none", closed, backend, "{\"Data\":[{\"Url\":\"http://127.0.0.1:9/\",\"Properties\":{\"supported\":\"0\",\"message\":\"Please update\"}}]}");

            Assert.Equal(((object)false, "Please update"), Assert.Single(events));
            Assert.Equal("unchanged", AppConfiguration.RELEASE_HOST_ADDRESS);
        }

        [Fact]
        public void An_unreachable_back_end_reports_no_status()
        {
            // With no listener at the gb address, the failed request raises one event whose status
            // and message are both null.
            AppConfiguration.REST_SERVICE_ENDPOINT["gb"] = closed;
            StateSettings.REGION_NAME = "gb";
            new OfflinePackage().CheckVersion(Tuple.Create("jalnotec", "1.2.0", "Android"));

            Assert.Equal(((object)null, (string)null), Assert.Single(events));
        }
    }
}
