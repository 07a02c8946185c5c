// Stand-in for the Android platform: android.hardware.fingerprint (imported by the app; the
// fingerprint sensor is reached through AndroidX.Biometric).
namespace Android.Hardware.Fingerprints
{
    public class FingerprintManager : Java.Lang.Object
    {
    }
}
