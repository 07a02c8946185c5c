/*
 * Pairs an integer Result code with string Data and ErrorMessage.
 */
namespace JalnoTec.Core.Models
{
    public class OperationResult
    {
        public int Result { get; set; }
        public string Data { get; set; }
        public string ErrorMessage { get; set; }
    }
}
