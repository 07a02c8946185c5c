// Stand-in for the Android platform: android.telephony (TelephonyManager). The SIM's and network's
// country are Device.Country (none when unset).
namespace Android.Telephony
{
    public enum PhoneType
    {
        None = 0,
        Gsm = 1,
        Cdma = 2,
        Sip = 3
    }

    public class TelephonyManager : Java.Lang.Object
    {
        public string SimCountryIso => Host.Device.Country ?? "";
        public string NetworkCountryIso => Host.Device.Country ?? "";
        public PhoneType PhoneType => PhoneType.Gsm;
        public string Meid => null;
    }
}
