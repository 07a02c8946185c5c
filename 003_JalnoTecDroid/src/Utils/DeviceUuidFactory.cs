using System;
using Android.Content;
using Android.Net.Wifi;
using Android.Provider;
using Android.Telephony;
using Java.IO;
using Java.Lang;
using Java.Util;

namespace JalnoTec.Droid.Utils
{
    /// <summary>
    /// The UUID is static and shared by every instance. Only the first construction in a process
    /// reads or computes it, and contexts passed after that are ignored.
    /// </summary>
    class DeviceUuidFactory
    {
        protected static string PREFS_FILE = "device_id.xml";
        protected static string PREFS_DEVICE_ID = "device_id";
        protected static UUID uuid;

        /// <summary>
        /// Null until a DeviceUuidFactory has been constructed.
        /// </summary>
        public UUID GetDeviceUuid()
        {
            return uuid;
        }
        public DeviceUuidFactory(Context context)
        {
            if (uuid == null)
            {
                ISharedPreferences prefs = context.GetSharedPreferences(PREFS_FILE, FileCreationMode.Private);
                string id = prefs.GetString(PREFS_DEVICE_ID, null);

                // A stored ID takes precedence over every source below, so the value stays the
                // same across launches. UUID.FromString throws if the stored text is malformed.
                if (id != null)
                {
                    // Use the ids previously computed and stored in the prefs file
                    uuid = UUID.FromString(id);
                }
                else
                {

                    // Sources are tried in order: Android ID, Wi-Fi MAC, MEID, then a random UUID.
                    // Name-based UUIDs are built from the ASCII bytes of the source, so the same
                    // source always gives the same UUID.
                    string androidId = Android.Provider.Settings.Secure.GetString(context.ContentResolver, Android.Provider.Settings.Secure.AndroidId);

                    // Use the Android ID unless it's broken, in which case fallback on ad hoc method
                    try
                    {
                        string macAddress = null; // This is the Mac id for wifi connection.
                        WifiManager wifiManager = (WifiManager)context.GetSystemService(Context.WifiService);
                        if (wifiManager != null)
                            macAddress = wifiManager.ConnectionInfo.MacAddress;

                        // A null Android ID, or one equal to this fixed value, falls through to
                        // the MAC address.
                        if (androidId != null && !"9774d56d682e549c".Equals(androidId))
                        {
                            uuid = UUID.NameUUIDFromBytes(System.Text.Encoding.ASCII.GetBytes(androidId));
                        }
                        else if (macAddress != null)
                        {
                            // Use the Mac ID of the wifi connection.

                            uuid = UUID.NameUUIDFromBytes(System.Text.Encoding.ASCII.GetBytes(macAddress));
                        }
                        else
                        {
                            // Use the Telephony id as a final fallback on an ad hoc method
                            string telephonyDeviceId = ((TelephonyManager)context.GetSystemService(Context.TelephonyService)).Meid;
                            // A random UUID differs on every computation. It stays stable only
                            // because it is saved to preferences below.
                            if (telephonyDeviceId != null)
                            {
                                uuid = UUID.NameUUIDFromBytes(System.Text.Encoding.ASCII.GetBytes(telephonyDeviceId));
                            }
                            else
                            {
                                // Use a random uuid
                                uuid = UUID.RandomUUID();
                            }
                        }
                    }
                    catch (UnsupportedEncodingException e)
                    {
                        throw new RuntimeException(e);
                    }

                    // Write the deviceId to a file so that it's always present to us
                    prefs.Edit().PutString(PREFS_DEVICE_ID, uuid.ToString()).Commit();
                }
            }

        }



    }
    }
