/*
 * Wraps an HttpClient bound to a region-chosen base address for JSON POST calls. A static helper
 * reads a version string from a JSON file on the release host. The constructor picks the endpoint
 * from AppConfiguration.REST_SERVICE_ENDPOINT by StateSettings.REGION_NAME, so the region should
 * be set before a RestService is created. The two POST methods serialize any item with Json.NET.
 * On an exception they return a synthesized response rather than throwing.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using JalnoTec.Core.Models;
using JalnoTec.Core.Settings;
using System.IO;

namespace JalnoTec.Core.Services
{
    public class RestService
    {
        HttpClient httpClient { get; set; }
        public RestService()
        {
            httpClient = new HttpClient();
            // An unknown region falls back to the "au" entry, which must itself be present or the
            // indexer throws KeyNotFoundException.
            var endpoint = AppConfiguration.REST_SERVICE_ENDPOINT.ContainsKey(StateSettings.REGION_NAME)
                        ? AppConfiguration.REST_SERVICE_ENDPOINT[StateSettings.REGION_NAME]
                        : AppConfiguration.REST_SERVICE_ENDPOINT["au"];
            httpClient.BaseAddress = new Uri(endpoint);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public async Task<HttpResponseMessage> GetConfigAsync<T>(T item)
        {
            var content = new StringContent(JsonConvert.SerializeObject(item),
                                            Encoding.UTF8, "application/json");
            try
            {
                return await httpClient.PostAsync("/api/v1/config/appsettings", content).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Callers detect a transport failure by StatusCode ExpectationFailed (417), since
                // the exception is not rethrown.
                return await Task.FromResult(new HttpResponseMessage { StatusCode = HttpStatusCode.ExpectationFailed });
            }
        }

        public async Task<HttpResponseMessage> DecryptLegacyCredentialAsync<T>(T item)
        {
            var content = new StringContent(JsonConvert.SerializeObject(item),
                                            Encoding.UTF8, "application/json");
            try
            {
                return await httpClient.PostAsync("/api/v1/account/decyptLegacyCredential", content).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                return await Task.FromResult(new HttpResponseMessage { StatusCode = HttpStatusCode.ExpectationFailed });
            }
        }

        /// <summary>
        /// 通过国内镜像下载S3的客户端版本号的json 配置文件.
        /// </summary>
        /// <returns>The mobi version from app config json string on s3.</returns>
        public static string GetMobiVersionFromAppConfigJsonStringOnS3()
        {
            string result = "";
            using (WebClient wc = new WebClient())
            {
                try
                {
                    result = JsonConvert.DeserializeObject<MobiVersion>(
                    wc.DownloadString(
                        Path.Combine(AppConfiguration.RELEASE_HOST_ADDRESS, "assets/app.config.json"))).Version;
                }
                catch (Exception e)
                {
                }
                // If the download or the JSON parse fails, the result stays as the empty string
                // instead of an exception reaching the caller.
                return result;
            }
        }
    }
}
