// Stand-in for the Android platform: org.apache.http (HttpHost, the proxy address ProxySettings makes).
namespace Org.Apache.Http
{
    public sealed class HttpHost : Java.Lang.Object
    {
        readonly string text;

        public HttpHost(string hostname, int port, string scheme)
        {
            text = $"{scheme}://{hostname}:{port}";
        }

        public override string ToString() => text;
    }
}
