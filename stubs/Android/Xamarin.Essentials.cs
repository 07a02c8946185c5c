// Stand-in for the Android platform: the two Xamarin.Essentials members the app calls.
using System;
using Android.Host;

namespace Xamarin.Essentials
{
    public static class AppInfo
    {
        public static string VersionString => Device.VersionName;
    }

    public static class MainThread
    {
        public static bool IsMainThread => Os.IsMainThread;

        public static void BeginInvokeOnMainThread(Action action) => Os.RunOnMain(action);
    }
}
