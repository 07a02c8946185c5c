/*
 * Pairs a boolean Status with a string ActionJs, and holds no logic.
 */
namespace JalnoTec.Core.Models
{
    public class ActionModel
    {
        public bool Status { get; set; }
        public string ActionJs { get; set; }
    }
}
