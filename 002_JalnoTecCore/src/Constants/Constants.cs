/*
 * App-wide static settings: the build configuration, a memory figure, the scanner prompt and a
 * screen-size flag.
 */
using System;

namespace JalnoTec.Core.Constants
{
    public class Constants
    {
        public static string BUILD_CONFIGURATION = "Release";
        public static long MAX_MEMORY = 0;
        public static string ScannerText = "Place a barcode inside the viewfinder to scan it.";
        public static bool IS_SCREEN_SIZE_SUPPORTED = true;
    }
}
