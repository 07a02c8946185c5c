/*
 * Wraps a single CredentialModel in a Data property.
 */
namespace JalnoTec.Core.Models
{
    public class CredentialResponseModel
    {
        public CredentialModel Data { get; set; }
    }
}
