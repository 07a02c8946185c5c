/*
 * Holds string settings for an external sign-in: issuer, redirect and post-logout redirect URIs,
 * client id, response type, scope and provider.
 */
namespace JalnoTec.Core.Models
{
    public class ExternalAuthModel
    {
        public string Issuer { get; set; }

        public string RedirectUri { get; set; }

        public string PostLogoutRedirectUri { get; set; }

        public string ClientId { get; set; }

        public string ResponseType { get; set; }

        public string Scope { get; set; }

        public string Provider { get; set; }
    }
}
