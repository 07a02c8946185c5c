/*
 * Serves files from OfflineMode.WebFolder over plain HTTP on the loopback address, and only while
 * IsConnectedInternet is false. StartService turns a TcpListener into an observable stream of
 * requests and answers each one with SendResponseAsync. Each path maps to a file under the folder.
 * index.html is the fallback for the root and for unknown paths without an extension, and
 * IsInsideFolder requires the resolved path to sit under the folder. When the stream errors or
 * completes, it clears the shared IsRunOfflineMode flag.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ISimpleHttpListener.Rx.Enum;
using ISimpleHttpListener.Rx.Model;
using MimeMapping;
using SimpleHttpListener.Rx.Extension;
using SimpleHttpListener.Rx.Model;
using static JalnoTec.Core.Settings.AppConfiguration;
using static JalnoTec.Core.Settings.StateSettings;

namespace JalnoTec.Core.Services
{
    public class HttpListenerRxService
    {

        /// <summary>
        /// A fixed loopback endpoint on port 8000, built fresh on each call.
        /// </summary>
        public static Uri GetIpAddress()
        {
            return new UriBuilder(Uri.UriSchemeHttp, "127.0.0.1", 8000).Uri;
        }

        public static void StartService()
        {
            var uri = GetIpAddress();
            // https://stackoverflow.com/a/13910744/5564199
            var listener = new TcpListener(uri.Host.GetIPv4Address(), uri.Port);
            listener.ExclusiveAddressUse = false;
            var httpSender = new SimpleHttpListener.Rx.Service.HttpSender();

            // The token source stays local, so the listener ends only when the stream errors or
            // completes. Concat subscribes to each FromAsync response only after the previous one
            // finishes, so responses go out one at a time in arrival order.
            var cts = new CancellationTokenSource();

            //创建事件模型 
            listener
                .ToHttpListenerObservable(cts.Token)
                .Do((r) => { })
                .Select(r => Observable
                    .FromAsync(() => SendResponseAsync(r, httpSender))
                )
                .Concat()
                .Subscribe(r => { }, ex => { IsRunOfflineMode = false; }, () => { IsRunOfflineMode = false; });
        }

        public static async Task SendResponseAsync(IHttpRequestResponse request, SimpleHttpListener.Rx.Service.HttpSender httpSender)
        {
            // While IsConnectedInternet is true, every request is left unanswered.
            if (IsConnectedInternet) { return; }
            if (request.RequestType == RequestType.Request)
            {
                if (string.IsNullOrEmpty(((IHttpRequest)request)?.Path))
                {
                    return;
                }
                var fileName = ((IHttpRequest)request).Path;

                // e.g Trailingslash.
                if (fileName.StartsWith("/"))
                {
                    // One leading slash is stripped, so "/css/app.css" becomes "css/app.css".
                    // Path.Combine then resolves it relative to WebFolder instead of treating it
                    // as rooted.
                    fileName = fileName.Substring(1);
                }
                if (string.IsNullOrEmpty(OfflineMode.WebFolder))
                {
                    return;
                }

                var response = new HttpResponse
                {
                    Headers = new System.Collections.Generic.Dictionary<string, string>()
                };

                //只回复静态页面
                response.Headers.Add("Date", DateTime.UtcNow.ToString("r"));

                // Default window
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = "index.html";
                }

                // A path with no extension that isn't a file, such as a client-side route, falls
                // back to index.html below.
                var extension = System.IO.Path.GetExtension(fileName);

                // check not a directory
                if (!System.IO.File.Exists(System.IO.Path.Combine(OfflineMode.WebFolder, fileName))
                    && string.IsNullOrEmpty(extension))
                {
                    // For example, "/settings" with no such file becomes index.html, while
                    // "/missing.js" keeps its name and later gets a 404.
                    fileName = "index.html";
                }
                var contentType = MimeUtility.GetMimeMapping(fileName);


                // There are two passes: first the path as given, then with forward slashes turned
                // into backslashes. Each pass must stay inside WebFolder and name an existing
                // file, and the read below uses whichever form passed.
                if (!IsInsideFolder(OfflineMode.WebFolder, fileName)
                    || !System.IO.File.Exists(System.IO.Path.Combine(OfflineMode.WebFolder, fileName)))
                {
                    fileName = fileName.Replace("/", @"\");

                    if (!IsInsideFolder(OfflineMode.WebFolder, fileName)
                        || !System.IO.File.Exists(System.IO.Path.Combine(OfflineMode.WebFolder, fileName)))
                    {
                        // A file the package doesn't hold gets a 404 with no body.
                        response.StatusCode = 404;
                        // The reason phrase is the enum name "NotFound", not "Not Found".
                        response.ResponseReason = HttpStatusCode.NotFound.ToString();
                        await httpSender.SendTcpResponseAsync((IHttpRequest)request, response).ConfigureAwait(false);
                        return;
                    }
                }

                var bytes = System.IO.File.ReadAllBytes(System.IO.Path.Combine(OfflineMode.WebFolder, fileName));
                response.Headers.Add("Content-Type", contentType);

                response.StatusCode = 200;
                response.ResponseReason = HttpStatusCode.OK.ToString();

                response.Body = new System.IO.MemoryStream(bytes);
                await httpSender.SendTcpResponseAsync((IHttpRequest)request, response).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Resolves the folder and the combined path to absolute form and requires the path to
        /// start with the folder plus a separator. For example, with root /web, "../etc/x" resolves
        /// to /etc/x and returns false.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string fileName)
        {
            try
            {
                var root = System.IO.Path.GetFullPath(baseFolder);
                if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())
                    && !root.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
                {
                    // The trailing separator keeps a sibling such as /web2 from matching the root
                    // /web.
                    root += System.IO.Path.DirectorySeparatorChar;
                }
                var fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseFolder, fileName));
                return fullPath.StartsWith(root, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                // Any error from GetFullPath, such as an invalid path, counts as outside the
                // folder.
                return false;
            }
        }
    }
}
