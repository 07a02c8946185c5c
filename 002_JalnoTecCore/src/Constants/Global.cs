using System;
using System.Collections.Generic;
using JalnoTec.Core.Settings;

namespace JalnoTec.Core.Constants
{
    /// <summary>
    /// State and values shared by the whole app.
    /// </summary>
    public class Global
    {
        public static StateSettings AppStateSettings = new StateSettings();

        public static bool APP_NOTIFICATION_READY = false;
        public static string CURRENT_SCREEN = "";

        /// <summary>
        /// Screens (as UpdateScreen stores them, without the leading slash) that are reloaded when a
        /// newer front-end is out.
        /// </summary>
        public static List<string> RELOADED_SCREENS = new List<string>() { "home", "pre-login" };

        public static string URL_TAKE_THE_TOUR = "https://app.example/videos/take-the-tour.mp4";

        /// <summary>
        /// Facebook page id by white-label name.
        /// </summary>
        public static Dictionary<string, string> FacebookIds = new Dictionary<string, string>()
        {
            { "jalnotec", "jalnotec" }
        };

        public static string SEED = "JalnoTecSeed";

        public const int ACTIVITY_RESULT_TAKE_PHOTO = 2001;
        public const int ACTIVITY_RESULT_CODE_TOUR = 2002;
        public const int ACTIVITY_RESULT_TURN_ON_NOTIFICATION = 2003;
        public const int ACTIVITY_RESULT_CODE_BARCODE_SCAN = 2004;
        public const int IGNORE_BATTERY_OPTIMIZATION_CODE = 2005;
    }
}
