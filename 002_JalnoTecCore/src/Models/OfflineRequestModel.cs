/*
 * Three string fields, Action, Kind and Data, with no behaviour.
 */
using System;
namespace JalnoTec.Core.Models
{
    public class OfflineRequestModel
    {
        public string Action { get; set; }
        public string Kind { get; set; }
        public string Data { get; set; }
    }
}
