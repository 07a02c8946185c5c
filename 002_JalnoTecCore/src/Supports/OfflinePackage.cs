/*
 * Keeps an offline web package current. CheckVersion asks the server for app configuration,
 * updates the release host, then fetches version info from the offline URL and compares it with
 * the version stored in LocalDatabase. When the versions differ, it records the package URL, sets
 * the static Version and PackageUrl, and calls DownloadFile. DownloadFile saves the zip under the
 * package folder, named by Version, and unzips it on a background worker. UnzipFile extracts into
 * the web folder and only then stores the version, so a package counts as downloaded once
 * extraction has finished. Failures and unsupported configurations are reported through the static
 * GetConfigStatusEvent.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using JalnoTec.Core.Services;
using JalnoTec.Core.Utils;
using System.Net.Http.Headers;
using JalnoTec.Core.Models;
using JalnoTec.Core.Settings;

namespace JalnoTec.Core.Supports
{
    public class OfflinePackage
    {
        /// <summary>
        /// Static and shared by every instance. Empty means no version has been resolved yet, and
        /// that is the only state in which CheckVersion runs. The value also names the downloaded
        /// zip file.
        /// </summary>
        public static string Version { get; set; }
        public static string PackageUrl { get; set; }

        public void DownloadFile()
        {
            // Skips the whole download when the stored version already matches Version.
            if (!IsPackageDownloaded())
            {
                if (!Directory.Exists(AppConfiguration.OfflineMode.Package))
                {
                    Directory.CreateDirectory(AppConfiguration.OfflineMode.Package);
                }

                // With no package URL, nothing is fetched, but the package folder has still been
                // created.
                if (!String.IsNullOrEmpty(PackageUrl))
                {
                    Uri url = new Uri(PackageUrl);

                    WebClient client = new WebClient();
                    // Runs when the download ends, whether it succeeded or failed, and disposes
                    // the client in both cases.
                    client.DownloadFileCompleted += (o, e) =>
                    {
                        // A failed download skips extraction, so no version is stored and the next
                        // check still sees the package as missing.
                        if (e.Error == null)
                        {
                            BackgroundWorker backgroundWorker = new BackgroundWorker();
                            backgroundWorker.DoWork += (object obj, DoWorkEventArgs evt) =>
                            {
                                UnzipFile();
                            };
                            backgroundWorker.RunWorkerAsync();
                        }
                        client.Dispose();
                    };
                    // The zip is saved as <Package folder>/<Version>, and UnzipFile reads it back
                    // from that same path.
                    client.DownloadFileAsync(url, Path.Combine(AppConfiguration.OfflineMode.Package, Version));
                }
            }
        }

        /// <summary>
        /// Expects the zip from DownloadFile at the path built from Version. Any exception leaves
        /// the stored version unchanged and is not passed to the caller.
        /// </summary>
        public void UnzipFile()
        {
            try
            {
                if (!Directory.Exists(AppConfiguration.OfflineMode.WebFolder))
                {
                    Directory.CreateDirectory(AppConfiguration.OfflineMode.WebFolder);
                }
                // Normal extract will throw the exception if the directory or file exist
                // Custom method to overwrite on exist
                Extensions.ExtractToDirectory(ZipFile.OpenRead(Path.Combine(AppConfiguration.OfflineMode.Package, Version)), AppConfiguration.OfflineMode.WebFolder, true);

                LocalDatabase db = new LocalDatabase();
                // Stored only after extraction returns, so the recorded version always refers to
                // files that were fully written.
                db.SaveStoreAsync(new LocalStore()
                {
                    CreateDate = DateTime.UtcNow,
                    Key = "version",
                    Group = AppConfiguration.OfflineMode.Group.Package,
                    Value = Version
                }).Wait();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The nullable status is passed as the event's sender argument and the message as its
        /// string argument; both default to null for generic failures.
        /// </summary>
        private void MarkEvent(bool? status = null, string message = null)
        {
            GetConfigStatusEvent?.Invoke(status, message);
        }

        /// <summary>
        /// Does nothing when offline or once Version is set. The server call is awaited
        /// synchronously through Result.
        /// </summary>
        public void CheckVersion<T>(T appConfig)
        {
            if (StateSettings.IsConnectedInternet && String.IsNullOrEmpty(Version))
            {
                try
                {
                    AppVersion config = null;

                    var response = new RestService().GetConfigAsync<T>(appConfig).Result;

                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        // A non-OK status raises the event with null status and message, and
                        // Version stays empty, so a later call will retry.
                        MarkEvent();
                        return;
                    }

                    //Read config from server
                    var result = JsonConvert.DeserializeObject<ResponseModel>(response.Content.ReadAsStringAsync().Result);
                    // Only the first entry in the response data is used.
                    config = result.Data.FirstOrDefault();

                    if (config == null || !config.Supported)
                    {
                        // With no entry, the event gets false and a null message; for an
                        // unsupported entry it gets that entry's Supported value and Message.
                        MarkEvent(config?.Supported ?? false, config?.Message);
                        return;
                    }

                    //Update server
                    AppConfiguration.RELEASE_HOST_BASE_ADDRESS = config.Url;
                    // Both the base and the active release host now point at the URL from the
                    // server.
                    AppConfiguration.RELEASE_HOST_ADDRESS = AppConfiguration.RELEASE_HOST_BASE_ADDRESS;

                    //if this site was offline mode
                    if (!String.IsNullOrEmpty(config.Offlineappurl))
                    {
                        using (WebClient client = new WebClient())
                        {
                            // The callback runs after the string download finishes, so the version
                            // comparison below happens after CheckVersion has returned.
                            client.DownloadStringCompleted += new DownloadStringCompletedEventHandler((o, e) =>
                            {
                                // An error or empty body leaves Version untouched, which is still
                                // empty on this path.
                                if (e.Error != null || String.IsNullOrEmpty(e.Result))
                                {
                                    return;
                                }

                                Version = String.Empty;

                                LocalDatabase localDatabase = new LocalDatabase();

                                //Get saved package version
                                LocalStore savedVersion = localDatabase.GetStoreByKeyAndGroupAsync("version", AppConfiguration.OfflineMode.Group.Package).Result;

                                var res = JsonConvert.DeserializeObject<VersionInfo>(e.Result);
                                // A missing saved row (null?.Value) also counts as different, so
                                // the first run always downloads.
                                if (savedVersion?.Value != res.Version)
                                {
                                    //Save package URL
                                    localDatabase.SaveStoreAsync(new LocalStore()
                                    {
                                        CreateDate = DateTime.UtcNow,
                                        Key = "packageUrl",
                                        Group = AppConfiguration.OfflineMode.Group.Package,
                                        Value = res.PackageUrl
                                    }).Wait();
                                    // Set after the URL is saved, so DownloadFile sees a Version
                                    // that differs from the stored one and goes ahead with the
                                    // download.
                                    Version = res.Version;
                                    PackageUrl = res.PackageUrl;

                                    if (!String.IsNullOrEmpty(res.PackageUrl))
                                    {
                                        //Download package
                                        DownloadFile();
                                    }
                                }
                                else
                                {
                                    // Matching versions load Version, so IsPackageDownloaded
                                    // returns true and no download starts.
                                    Version = res.Version;
                                }
                            });
                            client.DownloadStringAsync(new Uri(config.Offlineappurl));
                        }
                    }
                    
                }
                catch (Exception)
                {
                    // Clearing Version on any exception lets the next call try again.
                    Version = string.Empty;
                    MarkEvent();
                }
            }
        }

        /// <summary>
        /// Trace: with no stored version, the result is false. Offline with an empty Version, it is
        /// true, so an existing package is used. Otherwise it is true only when the stored version
        /// equals Version.
        /// </summary>
        public bool IsPackageDownloaded()
        {
            LocalDatabase localDatabase = new LocalDatabase();
            LocalStore versionInDb = localDatabase.GetStoreByKeyAndGroupAsync("version", AppConfiguration.OfflineMode.Group.Package).Result;
            if (versionInDb == null)
            {
                return false;
            }
            if (!StateSettings.IsConnectedInternet && String.IsNullOrEmpty(Version))
            {
                return true;
            }
            return Version == versionInDb.Value;
        }
        
        public static event EventHandler<string> GetConfigStatusEvent;
    }
}
