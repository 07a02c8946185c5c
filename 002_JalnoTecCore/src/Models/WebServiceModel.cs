/*
 * Carries a JSON payload string and a service path, plus brand, version and platform strings.
 */
namespace JalnoTec.Core.Models
{
    public class WebServiceModel
    {
        public string DataJson { get; set; }
        public string ServicePath { get; set; }
        public string brand { get; set; }
        public string version { get; set; }
        public string platform { get; set; }
    }
}
