/*
 * Signs the user in with MSAL and publishes the result as static state: the access token for
 * outgoing requests, and the user name and tenant on App. The MSAL client is built on first use
 * from the application id, the scopes, and the authority and redirect URI read through
 * AppSettingsManager, and is then reused. Each public method catches every exception and reports
 * failure as false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Identity.Client;

namespace Quavenor.Services
{
    /// <summary>
    /// Microsoft sign-in through MSAL. A successful sign-in sets App.Username and App.TenantId and
    /// keeps the access token that AuthHeaderHandler sends; sign-out clears them.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        internal static string AccessToken { get; private set; }

        private IPublicClientApplication _client;

        /// <summary>
        /// Because the client is built lazily, a missing OAUTH_AUTHORITY or OAUTH_REDIRECT_URI
        /// setting surfaces at the first sign-in call, where the exception is caught and the call
        /// returns false.
        /// </summary>
        private IPublicClientApplication Client => _client ?? (_client = PublicClientApplicationBuilder
            .Create(Constants.OauthApplicationId)
            .WithAuthority(AppSettingsManager.Settings["OAUTH_AUTHORITY"])
            .WithRedirectUri(AppSettingsManager.Settings["OAUTH_REDIRECT_URI"])
            .Build());

        /// <summary>
        /// Scopes may be separated by spaces or commas: "a, b c" gives a, b and c.
        /// </summary>
        private static string[] Scopes => Constants.OauthScopes.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// Silent first when asked and an account is cached, else interactive. Any failure returns false.
        /// </summary>
        public async Task<bool> SignIn(bool trySilentSignIn)
        {
            try
            {
                // A failed silent attempt, including one with no cached account, falls through to
                // the interactive prompt.
                if (trySilentSignIn && await SilentSignIn(nameof(SignIn)))
                    return true;
                Remember(await Client.AcquireTokenInteractive(Scopes).ExecuteAsync());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> SilentSignIn(string method)
        {
            try
            {
                // Only the first cached account is tried.
                var account = (await Client.GetAccountsAsync()).FirstOrDefault();
                if (account == null) return false;
                Remember(await Client.AcquireTokenSilent(Scopes, account).ExecuteAsync());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<bool> SignOut()
        {
            try
            {
                foreach (var account in await Client.GetAccountsAsync())
                    await Client.RemoveAsync(account);
                // State is cleared only after every cached account has been removed; if a removal
                // throws, the token and names stay set.
                AccessToken = null;
                App.Username = null;
                App.TenantId = null;
                App.ClientCode = null;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void Remember(AuthenticationResult result)
        {
            AccessToken = result.AccessToken;
            App.Username = result.Account.Username;
            App.TenantId = result.TenantId;
        }
    }
}
