/*
 * Runs OpenID Connect login and logout through IdentityModel's OidcClient. Both methods read the
 * provider settings from a JSON string and use the caller's IBrowser for the interactive step.
 * Results come back as dictionaries rather than exceptions: an "error" and "errorDescription" pair
 * on failure, and a "success" flag on success. A successful login also carries the tokens, so the
 * idToken it returns can later be passed to ProcessExternalLogout as the token hint.
 */
using System;
using System.Collections.Generic;
using IdentityModel;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using JalnoTec.Core.Models;
using Newtonsoft.Json;

namespace JalnoTec.Core.Utils
{
    public class AuthUtil
    {
        public static ExternalAuthModel ReadConfig(string configString)
        {
            // Both process methods parse the same configuration string through this call.
            return JsonConvert.DeserializeObject<ExternalAuthModel>(configString);
        }

        public static async System.Threading.Tasks.Task<Dictionary<string, object>> ProcessExternalLogout(string configString, IBrowser browser, string idToken)
        {
            // With no browser or no ID token, the method returns without contacting the provider;
            // "401" is a string here, not a numeric status.
            if (browser == null || idToken == null)
            {
                return new Dictionary<string, object>()
                {
                    { "error", "401" },
                    { "errorDescription", "Cannot logout before login" }
                };
            }
            var config = ReadConfig(configString);
            // Logout options add PostLogoutRedirectUri, which the login options don't set.
            var oidcClient = new OidcClient(new OidcClientOptions
            {
                Authority = config.Issuer,
                ClientId = config.ClientId,
                RedirectUri = config.RedirectUri,
                PostLogoutRedirectUri = config.PostLogoutRedirectUri,
                Scope = config.Scope,
                Browser = browser
            });

            var request = new LogoutRequest()
            {
                IdTokenHint = idToken
            };

            var result = await oidcClient.LogoutAsync(request);
            if (result.IsError)
            {
                return new Dictionary<string, object>()
                {
                    { "error", result.Error },
                    { "errorDescription", result.ErrorDescription }
                };
            }
            return new Dictionary<string, object>(){
                  { "success", true }
            };

        }

        public static async System.Threading.Tasks.Task<Dictionary<string, object>> ProcessExternalAuth(string configString, IBrowser browser)
        {
            var config = ReadConfig(configString);
            var oidcClient = new OidcClient(new OidcClientOptions
            {
                Authority = config.Issuer,
                ClientId = config.ClientId,
                RedirectUri = config.RedirectUri,
                Scope = config.Scope,
                Browser = browser
            });

            // The configured provider is sent as an extra "provider" parameter on the
            // front-channel authorize request.
            var request = new LoginRequest()
            {
                FrontChannelExtraParameters = new Parameters
                {
                    { "provider", config.Provider }
                }
            };

            var result = await oidcClient.LoginAsync(request);
            if (result.IsError)
            {
                return new Dictionary<string, object>()
                {
                    { "error", result.Error },
                    { "errorDescription", result.ErrorDescription }
                };
            }

            // expiresIn holds the result's AccessTokenExpiration as is. tokenType is fixed to
            // "Bearer", and scope repeats the configured scope, not one reported by the server.
            return new Dictionary<string, object>()
            {
                  { "success", true },
                  { "idToken", result.IdentityToken },
                  { "accessToken", result.AccessToken },
                  { "expiresIn", result.AccessTokenExpiration },
                  { "tokenType", "Bearer" },
                  { "scope", config.Scope }
            };
        }
    }
}
