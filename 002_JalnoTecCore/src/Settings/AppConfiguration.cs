using System;
using System.Collections.Generic;
using System.IO;

namespace JalnoTec.Core.Settings
{
    /// <summary>
    /// Where the app finds its back-end and web site, and where offline mode keeps its files.
    /// </summary>
    public class AppConfiguration
    {
        /// <summary>
        /// Back-end base address by region name.
        /// </summary>
        public static Dictionary<string, string> REST_SERVICE_ENDPOINT = new Dictionary<string, string>()
        {
            { "au", "https://mobileredirect.app.example" },
            { "gb", "https://gb.mobileredirect.app.example" }
        };

        public static string RELEASE_HOST_BASE_ADDRESS = "https://app.example/";
        public static string RELEASE_HOST_ADDRESS = RELEASE_HOST_BASE_ADDRESS;

        /// <summary>
        /// The WebView's cache mode (-1: the default).
        /// </summary>
        public static int CACHE_MODE = -1;

        public static class OfflineMode
        {
            static readonly string DataFolder = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

            public static string WebFolder { get; set; } = Path.Combine(DataFolder, "offline", "web");
            public static string DbFolder { get; set; } = Path.Combine(DataFolder, "offline.db3");
            public static string Package { get; set; } = Path.Combine(DataFolder, "offline", "package");
            public static bool AppStartup { get; set; } = true;

            public static class Group
            {
                public const string Package = "package";
                public const string Api = "api";
            }
        }
    }
}
