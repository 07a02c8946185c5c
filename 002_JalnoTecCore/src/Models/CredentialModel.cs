/*
 * Pairs a user id with a key, both filled by the constructor and publicly settable.
 */
namespace JalnoTec.Core.Models
{
    public class CredentialModel
    {
        public string UserId { get; set; }
        public string Key { get; set; }

        public CredentialModel(string userId, string key)
        {
            UserId = userId;
            Key = key;
        }
    }
}
