// Stand-in for the Android platform: android.net (Uri, ConnectivityManager, NetworkInfo) and
// android.net.wifi (WifiManager). The network is up or down as the host sets it (Device.SetOnline).
using System.Linq;
using Android.OS;

namespace Android.Net
{
    // Parsed as android.net.Uri does: "scheme:opaque" or "scheme://authority/path?query#fragment".
    public sealed class Uri : Java.Lang.Object, IParcelable
    {
        readonly string text;
        readonly string path, query;

        Uri(string text)
        {
            this.text = text;
            var rest = text.Split('#')[0];
            int colon = rest.IndexOf(':'), separator = rest.IndexOfAny(new[] { '/', '?' });
            if (colon > 0 && (separator < 0 || colon < separator))
            {
                Scheme = rest.Substring(0, colon);
                rest = rest.Substring(colon + 1);
                if (!rest.StartsWith("/"))
                {
                    return;
                }
            }
            var parts = rest.Split('?', 2);
            (rest, query) = (parts[0], parts.Length > 1 ? parts[1] : null);
            if (rest.StartsWith("//"))
            {
                int slash = rest.IndexOf('/', 2);
                var authority = rest.Substring(2, (slash < 0 ? rest.Length : slash) - 2);
                Host = authority.Substring(authority.LastIndexOf('@') + 1).Split(':')[0];
                rest = slash < 0 ? "" : rest.Substring(slash);
            }
            path = rest;
        }

        static string Decode(string s) => s == null ? null : System.Uri.UnescapeDataString(s);

        public static Uri Parse(string uriString) => new Uri(uriString);

        /// <summary>
        /// The segment is escaped here, so a "/" inside it becomes "%2F", and it is added to the
        /// end of the whole text; Android appends it to the path as already encoded.
        /// </summary>
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment) => new Uri(baseUri.text.TrimEnd('/') + "/" + System.Uri.EscapeDataString(pathSegment));

        public string Scheme { get; }
        public string Host { get; }
        public string Path => Decode(path);
        public string LastPathSegment => Decode(path?.Split('/').LastOrDefault(s => s.Length > 0));

        public string GetQueryParameter(string key) =>
            (query ?? "").Split('&').Select(p => p.Split('=', 2)).Where(p => Decode(p[0]) == key)
                .Select(p => p.Length > 1 ? Decode(p[1].Replace('+', ' ')) : "").FirstOrDefault();

        public int DescribeContents() => 0;

        public void WriteToParcel(Parcel dest, ParcelableWriteFlags flags) => dest.WriteString(text);

        public override bool Equals(object obj) => obj is Uri other && other.text == text;

        public override int GetHashCode() => text.GetHashCode();

        public override string ToString() => text;
    }

    public enum ConnectivityType
    {
        Mobile = 0,
        Wifi = 1
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        // None while offline, as on Android.
        public NetworkInfo ActiveNetworkInfo => Host.Device.Online ? new NetworkInfo() : null;
    }

    public class NetworkInfo : Java.Lang.Object
    {
        /// <summary>
        /// Any active network here reports that it is connected over Wi-Fi; on Android the state
        /// and type follow the actual network.
        /// </summary>
        public bool IsConnected => true;
        public bool IsConnectedOrConnecting => true;
        public ConnectivityType Type => ConnectivityType.Wifi;
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        public WifiInfo ConnectionInfo => new WifiInfo();
    }

    // Android 6 and later hand apps this fixed address.
    public class WifiInfo : Java.Lang.Object
    {
        public string MacAddress => "02:00:00:00:00:00";
    }
}
