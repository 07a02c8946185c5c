using Newtonsoft.Json;

namespace JalnoTec.Core.Models
{
    /// <summary>
    /// Published app version read from the release host.
    /// </summary>
    public class MobiVersion
    {
        /// <summary>
        /// 用国内地址下载，这个json 文件的  appVersion 的值作为客户端版本号，每次 HTML 更新随  appVersion 改变.
        /// </summary>
        /// <value>The version.</value>
        [JsonProperty("appVersion")]
        public string Version { get; set; }
    }
}
