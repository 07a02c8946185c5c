/*
 * Sends a message to the Android info log and appends it as a timestamped line to log.txt in a
 * JalnoTec folder on external storage, but only when the configured REST endpoint differs from one
 * fixed address.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Util;
using Java.IO;
using Java.Lang;

namespace JalnoTec.Droid.Utils
{
    public class MedLogger
    {
        public static void I(string tag, string comment)
        {
            if (!JalnoTec.Core.Settings.AppConfiguration.REST_SERVICE_ENDPOINT.Equals("https://mobileredirect.app.example"))
            {
                Log.Info(tag, comment);
                // The line is a space-led timestamp, " - ", the tag, " /-/ ", the comment and
                // CRLF.
                string strLog = string.Format("{0: yyyyMMdd HH:mm:ss}", DateTime.Now) + " - " + tag + " /-/ " + comment + "\r\n";
                Java.IO.File fLog;
                string fName = "log.txt";

                Java.IO.File sdCard = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + "/JalnoTec");
                // Creates the folder if missing; the result is not checked.
                sdCard.Mkdirs();

                fLog = new Java.IO.File(sdCard, fName);

                // The stream opens in append mode; the inner finally closes it even if Write
                // throws, and Java exceptions are printed, not rethrown.
                try
                {
                    //Save the file
                    Java.IO.FileOutputStream fileOutput = new Java.IO.FileOutputStream(fLog, true);
                    try
                    {
                        //Write out the file from the buffer
                        fileOutput.Write(System.Text.Encoding.UTF8.GetBytes(strLog));
                        fileOutput.Flush();
                    }
                    finally
                    {
                        //Close out the input stream to close the file
                        fileOutput.Close();
                    }
                }
                catch (Java.Lang.Exception e)
                {
                    e.PrintStackTrace();
                }
            }
        }
    }
}
