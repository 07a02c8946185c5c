// The app's location: the permission, the status the site reads, and the device's position from its providers.
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using JalnoTec.Core.Constants;

namespace JalnoTec.Droid.Services
{
    public class LocationServices
    {
        public const int MYLOCATION_REQUEST_CODE = 3001;
        public const int MYCAMERA_REQUEST_CODE = 3002;
        public const int MYWRITER_REQUEST_CODE = 3003;

        // The permission is refused, or the device's location is off.
        public const string LOCATIONSTATUS_REJECTEDGLOBALLY = "RejectedGlobally";

        private static Listener listener;

        // Asks for the permission first (MainActivity.OnRequestPermissionsResult goes on); with it,
        // runs the script waiting on the check and follows the device's location until
        // StopRequestingUpdates.
        public static void InitiateLocationServices(Context context)
        {
            if (!IsPermitted(context))
            {
                ActivityCompat.RequestPermissions((Android.App.Activity)context, new string[] { Android.Manifest.Permission.AccessFineLocation, Android.Manifest.Permission.AccessCoarseLocation }, MYLOCATION_REQUEST_CODE);
                return;
            }

            GetLocationStatus(context);
            if (Global.AppStateSettings.MyLocationStatus == LOCATIONSTATUS_REJECTEDGLOBALLY)
            {
                ((MainActivity)context).PostActionToWebView("GetGpsLocation", new { }, null);
                return;
            }

            ((MainActivity)context).RunScriptAfterCheckPermission();
            if (Global.AppStateSettings.MyLocation_Latitude != 0 || Global.AppStateSettings.MyLocation_Longitude != 0)
            {
                ((MainActivity)context).PostActionToWebView("GetGpsLocation", new { latitude = Global.AppStateSettings.MyLocation_Latitude, longitude = Global.AppStateSettings.MyLocation_Longitude }, null);
            }

            if (listener == null)
            {
                listener = new Listener(context);
                // The GPS needs the fine permission; with the coarse one only, the network provider.
                string provider = HasPermission(context, Android.Manifest.Permission.AccessFineLocation) ? LocationManager.GpsProvider : LocationManager.NetworkProvider;
                GetLocationManager(context).RequestLocationUpdates(provider, 10000, 10, listener);
            }
        }

        public static void StopRequestingUpdates(Context context)
        {
            if (listener != null)
            {
                GetLocationManager(context).RemoveUpdates(listener);
                listener = null;
            }
        }

        // Once permitted (the page is ready, or the permission was just granted): follows the location
        // while the site has the GPS on.
        public static void UpdateLocationStatus(Context context)
        {
            GetLocationStatus(context);
            if (IsPermitted(context) && ((MainActivity)context).isGPSEnabled)
            {
                InitiateLocationServices(context);
            }
        }

        // With the permission, the status follows the device's location setting; without it, it stays
        // as the permission's answer left it.
        public static void GetLocationStatus(Context context)
        {
            if (IsPermitted(context))
            {
                LocationManager locationManager = GetLocationManager(context);
                bool isLocationOn = locationManager.IsProviderEnabled(LocationManager.GpsProvider) || locationManager.IsProviderEnabled(LocationManager.NetworkProvider);
                Global.AppStateSettings.MyLocationStatus = isLocationOn ? "" : LOCATIONSTATUS_REJECTEDGLOBALLY;
            }
        }

        // The rough location from the network (cell and Wi-Fi), until the GPS gives a better one.
        public static void RetrieveLocationByIPAddress(Context context)
        {
            if (IsPermitted(context))
            {
                Location location = GetLocationManager(context).GetLastKnownLocation(LocationManager.NetworkProvider);
                if (location != null && Global.AppStateSettings.MyLocation_Latitude == 0 && Global.AppStateSettings.MyLocation_Longitude == 0)
                {
                    SetLocation(context, location);
                }
            }
        }

        private static void SetLocation(Context context, Location location)
        {
            Global.AppStateSettings.MyLocation_Latitude = location.Latitude;
            Global.AppStateSettings.MyLocation_Longitude = location.Longitude;
            var coordinates = new { latitude = location.Latitude, longitude = location.Longitude };
            ((MainActivity)context).PostActionToWebView("GetGpsLocation", coordinates, null);
            ((MainActivity)context).PostNotificationToWebView("UpdateLocation", coordinates);
        }

        private static bool IsPermitted(Context context)
        {
            return HasPermission(context, Android.Manifest.Permission.AccessFineLocation) || HasPermission(context, Android.Manifest.Permission.AccessCoarseLocation);
        }

        private static bool HasPermission(Context context, string permission)
        {
            return ContextCompat.CheckSelfPermission(context, permission) == Permission.Granted;
        }

        private static LocationManager GetLocationManager(Context context)
        {
            return (LocationManager)context.GetSystemService(Context.LocationService);
        }

        private class Listener : Java.Lang.Object, ILocationListener
        {
            private readonly Context context;

            public Listener(Context context)
            {
                this.context = context;
            }

            public void OnLocationChanged(Location location)
            {
                SetLocation(context, location);
            }
        }
    }
}
