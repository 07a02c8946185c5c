// Stand-in for the Android platform: android.location. Fixes come from the host (Device.Location)
// and go to the listeners that asked for updates.
using Android.Runtime;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public interface ILocationListener : IJavaObject
    {
        void OnLocationChanged(Location location);
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public const string NetworkProvider = "network";

        public bool IsProviderEnabled(string provider) => Host.Device.LocationEnabled;

        public Location GetLastKnownLocation(string provider) => Host.Device.LastLocation;

        /// <summary>
        /// The provider, the minimum time and the minimum distance are ignored here; Android
        /// applies them per provider.
        /// </summary>
        public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener) => Host.Device.ListenLocation(listener);

        public void RemoveUpdates(ILocationListener listener) => Host.Device.StopLocation(listener);
    }
}
