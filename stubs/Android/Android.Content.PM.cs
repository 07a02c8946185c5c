// Stand-in for the Android platform: android.content.pm (PackageManager, package and application
// info, permission results, launch modes, orientations).
using System;
using Android.Host;

namespace Android.Content.PM
{
    /// <summary>
    /// Permission values only.
    /// </summary>
    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum PackageInfoFlags
    {
        Activities = 1
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public bool Enabled { get; internal set; } = true;
        public int Uid { get; internal set; } = 10123;
    }

    // The installed packages are this app and Device.InstalledPackages (name and version); those in
    // Device.DisabledPackages are turned off.
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureTelephony = "android.hardware.telephony";

        internal static readonly PackageManager Instance = new PackageManager();

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName == Device.PackageName)
            {
                return new PackageInfo { VersionName = Device.VersionName, VersionCode = Device.VersionCode };
            }
            if (Device.InstalledPackages.TryGetValue(packageName, out var version))
            {
                // Packages other than this app all get version code 1 here, while Android reports
                // each package's real version code.
                return new PackageInfo { VersionName = version, VersionCode = 1 };
            }
            throw new NameNotFoundException(packageName);
        }

        public ApplicationInfo GetApplicationInfo(string packageName, PackageInfoFlags flags) =>
            new ApplicationInfo { Enabled = GetPackageInfo(packageName, flags) != null && !Device.DisabledPackages.Contains(packageName) };

        /// <summary>
        /// Every feature reports present here, unlike Android, which answers true only for features
        /// the device declares.
        /// </summary>
        public bool HasSystemFeature(string name) => true;

        public class NameNotFoundException : Android.Util.AndroidException
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}
