// Replacement for the SimpleHttpListener.Rx package (not served by any registry here): only the
// members HttpListenerRxService calls, doing real HTTP/1.1 over a TcpListener's sockets.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ISimpleHttpListener.Rx.Enum;
using ISimpleHttpListener.Rx.Model;

namespace ISimpleHttpListener.Rx.Enum
{
    public enum RequestType
    {
        Request,
        Response
    }
}

namespace ISimpleHttpListener.Rx.Model
{
    public interface IHttpRequestResponse
    {
        RequestType RequestType { get; }
    }

    public interface IHttpRequest : IHttpRequestResponse
    {
        string Method { get; }
        string Path { get; }
        string QueryString { get; }
        IDictionary<string, string> Headers { get; }
    }
}

namespace SimpleHttpListener.Rx.Model
{
    public class HttpRequest : IHttpRequest
    {
        public RequestType RequestType => RequestType.Request;
        public string Method { get; internal set; }
        public string Path { get; internal set; }
        public string QueryString { get; internal set; }
        public IDictionary<string, string> Headers { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        internal TcpClient Client { get; set; }

        /// <summary>
        /// Reads the request line, the headers and any body of one request; null when the stream
        /// ends or isn't HTTP.
        /// </summary>
        internal static async Task<HttpRequest> ReadAsync(TcpClient client)
        {
            var stream = client.GetStream();
            var head = new List<byte>();
            var one = new byte[1];
            while (!EndsWithBlankLine(head))
            {
                if (await stream.ReadAsync(one, 0, 1).ConfigureAwait(false) == 0) { return null; }
                head.Add(one[0]);
            }
            var lines = Encoding.ASCII.GetString(head.ToArray()).Split(new[] { "\r\n" }, StringSplitOptions.None);
            var parts = lines[0].Split(' ');
            if (parts.Length != 3 || !parts[2].StartsWith("HTTP/")) { return null; }

            var target = parts[1];
            var query = target.IndexOf('?');
            var request = new HttpRequest
            {
                Client = client,
                Method = parts[0],
                Path = Uri.UnescapeDataString(query < 0 ? target : target.Substring(0, query)),
                QueryString = query < 0 ? "" : target.Substring(query + 1)
            };
            foreach (var line in lines.Skip(1).Where(l => l.Contains(':')))
            {
                var colon = line.IndexOf(':');
                request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            if (request.Headers.TryGetValue("Content-Length", out var length) && int.TryParse(length, out var remaining))
            {
                var body = new byte[4096];
                while (remaining > 0)
                {
                    var read = await stream.ReadAsync(body, 0, Math.Min(body.Length, remaining)).ConfigureAwait(false);
                    if (read == 0) { break; }
                    remaining -= read;
                }
            }
            return request;
        }

        static bool EndsWithBlankLine(List<byte> head)
        {
            var n = head.Count;
            return n >= 4 && head[n - 4] == '\r' && head[n - 3] == '\n' && head[n - 2] == '\r' && head[n - 1] == '\n';
        }
    }

    public class HttpResponse
    {
        public int StatusCode { get; set; }
        public string ResponseReason { get; set; }
        public IDictionary<string, string> Headers { get; set; }
        public Stream Body { get; set; }
    }
}

namespace SimpleHttpListener.Rx.Extension
{
    using SimpleHttpListener.Rx.Model;

    public static class TcpListenerExtensions
    {
        /// <summary>
        /// Starts the listener and emits each request that a client sends, until the token is
        /// cancelled or the subscription is disposed.
        /// </summary>
        public static IObservable<IHttpRequestResponse> ToHttpListenerObservable(this TcpListener listener, CancellationToken token)
        {
            return Observable.Create<IHttpRequestResponse>(observer =>
            {
                var cts = CancellationTokenSource.CreateLinkedTokenSource(token);
                var gate = new object();
                listener.Start();
                Task.Run(async () =>
                {
                    try
                    {
                        while (!cts.IsCancellationRequested)
                        {
                            var client = await listener.AcceptTcpClientAsync(cts.Token).ConfigureAwait(false);
                            _ = Task.Run(async () =>
                            {
                                var request = await HttpRequest.ReadAsync(client).ConfigureAwait(false);
                                if (request == null) { client.Dispose(); return; }
                                lock (gate) { observer.OnNext(request); }
                            });
                        }
                        lock (gate) { observer.OnCompleted(); }
                    }
                    catch (OperationCanceledException)
                    {
                        lock (gate) { observer.OnCompleted(); }
                    }
                    catch (Exception ex)
                    {
                        lock (gate) { observer.OnError(ex); }
                    }
                });
                return Disposable.Create(() => { cts.Cancel(); listener.Stop(); });
            });
        }

        /// <summary>
        /// The IPv4 address of a host name or dotted address.
        /// </summary>
        public static IPAddress GetIPv4Address(this string host)
        {
            if (IPAddress.TryParse(host, out var address)) { return address; }
            return Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
        }
    }
}

namespace SimpleHttpListener.Rx.Service
{
    using SimpleHttpListener.Rx.Model;

    public class HttpSender
    {
        /// <summary>
        /// Writes the status line, the headers and the body to the request's connection, then
        /// closes it.
        /// </summary>
        public async Task SendTcpResponseAsync(IHttpRequest request, HttpResponse response)
        {
            var client = ((HttpRequest)request).Client;
            var body = new MemoryStream();
            if (response.Body != null) { await response.Body.CopyToAsync(body).ConfigureAwait(false); }

            var head = new StringBuilder($"HTTP/1.1 {response.StatusCode} {response.ResponseReason}\r\n");
            foreach (var header in response.Headers ?? new Dictionary<string, string>())
            {
                head.Append($"{header.Key}: {header.Value}\r\n");
            }
            head.Append($"Content-Length: {body.Length}\r\nConnection: close\r\n\r\n");

            using (client)
            {
                var stream = client.GetStream();
                var bytes = Encoding.ASCII.GetBytes(head.ToString());
                await stream.WriteAsync(bytes, 0, bytes.Length).ConfigureAwait(false);
                if (request.Method != "HEAD")
                {
                    body.Position = 0;
                    await body.CopyToAsync(stream).ConfigureAwait(false);
                }
                await stream.FlushAsync().ConfigureAwait(false);
            }
        }
    }
}
