/*
 * Models a version entry whose settings sit in a string dictionary, with read-only views over the
 * offlineappurl, supported and message keys. ResponseModel holds a list of these entries under
 * Data. Each view returns a fallback when Properties is null or empty. Passing true to the bool
 * constructor overwrites two static AppConfiguration host addresses and seeds Properties with an
 * offline app URL, so it changes state for the whole process.
 */
using System;
using System.Collections.Generic;
using JalnoTec.Core.Settings;

namespace JalnoTec.Core.Models
{
    class ResponseModel
    {
        public List<AppVersion> Data { get; set; }
    }

    public class AppVersion
    {
        public AppVersion()
        {

        }

        public AppVersion(bool localhost)
        {
            if (localhost)
            {
                AppConfiguration.RELEASE_HOST_BASE_ADDRESS = "http://172.27.8.131:4300";
                AppConfiguration.RELEASE_HOST_ADDRESS = "http://172.27.8.131:4300";
                Properties = new Dictionary<string, string>() {
                    { "offlineappurl", "http://172.27.8.131:4200/version.json" }
                };
            }
        }
        public string Url { get; set; }
        public Dictionary<string, string> Properties { get; set; }
        public string Offlineappurl
        {
            get
            {
                string result = string.Empty;
                if (Properties == null
                    || Properties.Keys.Count == 0) { return result; }

                // A missing key makes TryGetValue set result to null, so the empty string comes
                // back only when Properties is null or empty.
                Properties.TryGetValue("offlineappurl", out result);
                return result;
            }
        }

        public bool Supported
        {
            get
            {
                if (Properties == null
                    || Properties.Keys.Count == 0) { return false; }

                Properties.TryGetValue("supported", out string result);
                // Only the exact string "1" counts as supported, and a missing key gives false.
                return result?.Equals("1") ?? false;
            }
        }

        public string Message
        {
            get
            {
                if (Properties == null
                    || Properties.Keys.Count == 0) { return null; }

                Properties.TryGetValue("message", out string result);
                return result;
            }
        }
    }
}
