/*
 * Couples a NetworkStatus value with a boolean LocalWiFiRef flag.
 */
using static JalnoTec.Core.Enums;
namespace JalnoTec.Core.Models
{
    public class Reachability
    {
        public NetworkStatus NetworkStatus { get; set; }
        public bool LocalWiFiRef { get; set; }
    }
}
