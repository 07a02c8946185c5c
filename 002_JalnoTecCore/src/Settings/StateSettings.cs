/*
 * One shared holder for app-wide flags, sizes, URLs and screen state, read and written from many
 * parts of the program. Instance fields are reached through a single instance, such as
 * Global.AppStateSettings, which XMLUtilities fills with the connection path, photo service URL
 * and popup status and message. Static fields are shared without any instance: OfflinePackage
 * reads IsConnectedInternet, and Region writes REGION_NAME. Values start at the defaults shown,
 * and strings set to "NOTSET" mark state that hasn't been assigned yet.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using JalnoTec.Core.Models;

namespace JalnoTec.Core.Settings
{
    //
    // To unify all setting actions. There are many parameters that were shared throughout the project. These were deployed
    // on target projects something like AndroidManifest.xml, Info.plist, etc.
    // 

    public class StateSettings
    {
        //Shared project
		public bool APP_IS_READY = false;
		/// <summary>
		/// Both readiness flags start false, and nothing here sets them.
		/// </summary>
		public bool WEB_VIEW_READY = false;

		/// <summary>
		/// 0 means the screen size hasn't been recorded yet.
		/// </summary>
		public int SCREEN_WIDTH = 0;
		public int SCREEN_HEIGHT = 0;


		/// <summary>
		/// Bounded to 50 pending entries: once 50 are queued, Add blocks until a consumer takes
		/// one, and TryAdd fails instead of waiting.
		/// </summary>
		public static BlockingCollection<string> CustomActions = new BlockingCollection<string>(50);

		public bool isMABubble = false;
		public bool isWhiteLabelBubble = false;
		public int whiteLabelBubbleCount = 0;
		public int MABubbleCount = 0;
		public bool isSupportHealthResults = false;

		public int RawWebsiteIntegration_MyPrescriptionCount = 0;
		public int RawWebsiteIntegration_MyOverTheCounterCount = 0;
		public bool KEEP_TIMER_RUNNING = false;
        /// <summary>
        /// The empty string means no host has been configured.
        /// </summary>
        public string RELEASE_MANAGEMENT_HOST_ADDRESS_PROD = "";
		public string RELEASE_MANAGEMENT_HOST_ADDRESS_STAGING = "";


		/// <summary>
		/// Overwritten by XMLUtilities.InitWithXMLString with the ConnectionPath from the server's
		/// SOAP response.
		/// </summary>
		public string CONNECTION_PATH = "";
		public static bool EXCEPTION_LOG = false;
		/// <summary>
		/// Built by XMLUtilities as the connection path plus
		/// "/webservices/Master.asmx/UploadPhotoData".
		/// </summary>
		public string URL_PHOTO_WEBSERVICE = "";
		/// <summary>
		/// XMLUtilities sets this to the server message, or to "NOTSUPPORTED" when the message
		/// element is empty.
		/// </summary>
		public string GET_PARAMS_FOR_APP_POPUP_MSG = "";
		public string GET_PARAMS_FOR_APP_POPUP_STATUS = "";
		public bool USER_INTERACTION_ENABLED = true;

		/// <summary>
		/// 0,0 is the default until a location is stored; HasNewLocationToPersist flags a value
		/// that hasn't been saved yet.
		/// </summary>
		public double MyLocation_Latitude = 0;
		public double MyLocation_Longitude = 0;
		public bool HasNewLocationToPersist = false;



        public string whiteLabelName = "";

		public static Stack<bool> OfflineNotificationStack = new Stack<bool>();
		public static List<ActionModel> QueueNotification = new List<ActionModel>();
        public static bool LastOfflineStatus = false;
		/// <summary>
		/// Starts true, so OfflinePackage.CheckVersion tries the server until this is cleared. When
		/// it is false and no version is loaded, IsPackageDownloaded treats any stored package as
		/// usable.
		/// </summary>
		public static bool IsConnectedInternet = true;
        public static bool IsAndroidApp = false;
		public static bool onlineWork = false;
		public static bool IsRunOfflineMode = false;

        //-- To check battery optimization while loading alarm
        public bool checkBatteryOptimizationWhileLoadingAlarmSetting;


		public string FormerScreen = "";
		public string RawWebsiteIntegration_InitializeDashboardWithValues = "";
		public string RawWebsiteIntegration_InitializeTakeMyMedsWithValues = "";
		public string RawWebsiteIntegration_InitializeSkippedDoses = "";
		public string MyLocationStatus = "";

		/// <summary>
		/// "NOTSET" distinguishes "no layout yet" from an empty layout name.
		/// </summary>
		public string CurrentScreenLayout = "NOTSET";

        public string PreviousScreenLayout = "";

		public string catalogueValues = "";
		/// <summary>
		/// The only string here with no initializer, so it starts as null rather than "".
		/// </summary>
		public string cataloguePageIndex;

		/// <summary>
		/// Static and shared; Region.GetSelectedRegion loads it from the local database and
		/// SetSelectedRegion stores it and updates it.
		/// </summary>
		public static string REGION_NAME = "";

		public string CurrentBackButtonLabel = "NOTSET";

		public string CurrentTopRightButtonAction = "NOTSET";

		public string ActiveUser = "";

		public string C2DM_DEVICE_TOKEN = "";

		public static int ViewHeightDifferenceOrigin = 0;

		public bool SPLASH_DONE_PLAYING = false;

        // To show activity for reminder(only full screen alarm)
        public bool CheckFullScreenAlarmPermission { get; set; }
        // Alarm Type (Full Screen Alarm (or) Notification Alert)
        public string alarmType = "";
        // Alarm Settings
        public string alarmSettings = "";

        /// <summary>
        /// The auto property above has no initializer, so it starts false.
        /// </summary>
        public string RawWebsiteIntegration_ScreenLayout = "";
	}
}
