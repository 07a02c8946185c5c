// Stand-in for the Android platform: java.net (URL, URLConnection, HttpURLConnection) over HttpClient.
using System;
using System.IO;
using System.Net.Http;

namespace Java.Net
{
    public class MalformedURLException : Java.IO.IOException
    {
        public MalformedURLException(string message) : base(message)
        {
        }
    }

    public class URL : Java.Lang.Object
    {
        readonly Uri uri;

        public URL(string spec)
        {
            if (!Uri.TryCreate(spec, UriKind.Absolute, out uri))
            {
                throw new MalformedURLException("no protocol: " + spec);
            }
        }

        // Only http and https are served here.
        public URLConnection OpenConnection() => uri.Scheme == "http" || uri.Scheme == "https" ? new HttpURLConnection(uri) : throw new Java.IO.IOException("unsupported protocol: " + uri.Scheme);
    }

    public abstract class URLConnection : Java.Lang.Object
    {
        protected readonly Uri Uri;
        Stream input;

        internal URLConnection(Uri uri)
        {
            Uri = uri;
        }

        public int ConnectTimeout { get; set; }

        public int ReadTimeout { get; set; }

        public bool DoInput { get; set; } = true;

        public bool DoOutput { get; set; }

        public Stream InputStream => input ??= Open();

        protected abstract Stream Open();
    }

    public class HttpURLConnection : URLConnection
    {
        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        HttpResponseMessage response;

        internal HttpURLConnection(Uri uri) : base(uri)
        {
        }

        public string RequestMethod { get; set; } = "GET";

        // Like Java, an error status makes the body unreadable (FileNotFoundException for 404).
        protected override Stream Open()
        {
            int timeout = ConnectTimeout + ReadTimeout;
            // Java applies the connect and read timeouts each on its own; here their sum bounds
            // the whole request, and zero for both still means no limit.
            using var cancel = new System.Threading.CancellationTokenSource(timeout > 0 ? timeout : System.Threading.Timeout.Infinite);
            try
            {
                var uri = Android.Host.Device.Hosts.TryGetValue(Uri.Host, out var address) ? new Uri(Uri.Scheme + "://" + address + Uri.PathAndQuery) : Uri;
                // ResponseContentRead loads the whole body into memory before the stream is
                // returned, whereas Java streams it as it is read.
                response = client.Send(new HttpRequestMessage(new HttpMethod(RequestMethod), uri), HttpCompletionOption.ResponseContentRead, cancel.Token);
            }
            catch (System.Exception e) when (e is HttpRequestException || e is OperationCanceledException)
            {
                throw new Java.IO.IOException(e.Message);
            }
            int code = (int)response.StatusCode;
            if (code >= 400)
            {
                throw code == 404 ? new Java.IO.FileNotFoundException(Uri.ToString()) : new Java.IO.IOException($"Server returned HTTP response code: {code} for URL: {Uri}");
            }
            return response.Content.ReadAsStream();
        }

        public void Disconnect() => response?.Dispose();
    }
}
