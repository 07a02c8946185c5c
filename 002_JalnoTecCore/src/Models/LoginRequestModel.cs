/*
 * Carries a user name, a password and an auto-login flag.
 */
namespace JalnoTec.Core.Models
{
    public class LoginRequestModel
    {
        public string User { get; set; }
        public string Password { get; set; }
        public bool AutoLogin { get; set; }
    }
}
