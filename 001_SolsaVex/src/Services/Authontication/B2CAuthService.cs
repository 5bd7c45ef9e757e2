/*
 * Holds the B2C settings and signs users in through MSAL. B2CAuthService builds one public client
 * application from B2CSettings, tries a silent token for the cached account first and falls back
 * to the interactive page. Reset-password and edit-profile run the interactive flow under their
 * own policies. Each successful token is decoded into a UserContext, stored in the static
 * CurrentUser and returned. SetParent supplies the window or activity handed to every interactive
 * flow.
 */
using Microsoft.Identity.Client;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace SolsaVex.Services.Authontication
{
    /// <summary>
    /// Azure AD B2C settings of the deployment; the deployer fills them in (see README).
    /// </summary>
    public static class B2CSettings
    {
        public static string TenantName = "solsavex";
        /// <summary>
        /// Static initializers run top to bottom when the class initializes, so each derived value
        /// uses only fields above it. Assigning TenantName afterwards leaves Tenant, AuthorityBase
        /// and Scopes unchanged.
        /// </summary>
        public static string Tenant = TenantName + ".onmicrosoft.com";
        public static string AuthorityBase = $"https://{TenantName}.b2clogin.com/tfp/{Tenant}/";
        public static string ClientID = "00000000-0000-0000-0000-000000000000";
        public static string PolicySignUpSignIn = "B2C_1_susi";
        public static string PolicyEditProfile = "B2C_1_edit_profile";
        public static string PolicyResetPassword = "B2C_1_reset";
        public static string[] Scopes = { "https://" + Tenant + "/api/user_impersonation" };
        /// <summary>
        /// Built from ClientID at class initialization, so it follows only the ClientID given in
        /// its initializer.
        /// </summary>
        public static string RedirectUri = $"msal{ClientID}://auth";
    }

    /// <summary>
    /// Signs the user in with MSAL against Azure AD B2C.
    /// </summary>
    public class B2CAuthService : IAuthService
    {
        /// <summary>
        /// The signed-in user, set by whichever IAuthService signs the user in.
        /// </summary>
        public static UserContext CurrentUser { get; set; }

        private readonly IPublicClientApplication m_PCA;
        private object m_Parent;

        public B2CAuthService()
        {
            // The default authority pairs the base with the sign-up/sign-in policy; the other
            // policies override it per request.
            m_PCA = PublicClientApplicationBuilder.Create(B2CSettings.ClientID)
                .WithB2CAuthority(B2CSettings.AuthorityBase + B2CSettings.PolicySignUpSignIn)
                .WithRedirectUri(B2CSettings.RedirectUri)
                .Build();
        }

        public void SetParent(object parent)
        {
            m_Parent = parent;
        }

        public async Task<SignInResult> SignInAsync()
        {
            var result = new SignInResult();
            try
            {
                // The silent attempt gives null when no account is cached or MSAL needs user
                // interaction, and only then is the interactive page shown. Other MSAL failures
                // reach the caller.
                result.Context = await AcquireTokenSilentAsync() ?? await AcquireInteractiveAsync(B2CSettings.PolicySignUpSignIn);
            }
            catch (MsalException ex) when (ex.Message.Contains("AADB2C90118"))
            {
                // B2C answers this code when the user taps "Forgot password".
                result.ForgotPassword = true;
            }
            return result;
        }

        public Task<UserContext> ResetPasswordAsync()
        {
            return AcquireInteractiveAsync(B2CSettings.PolicyResetPassword);
        }

        public Task<UserContext> EditProfileAsync()
        {
            return AcquireInteractiveAsync(B2CSettings.PolicyEditProfile);
        }

        public async Task<UserContext> SignOutAsync()
        {
            // Removes every cached account for all policies, then clears CurrentUser; the returned
            // UserContext has all fields null.
            foreach (var account in await m_PCA.GetAccountsAsync())
                await m_PCA.RemoveAsync(account);
            CurrentUser = null;
            return new UserContext();
        }

        /// <summary>
        /// This is a silent token request, so a true result also refreshes CurrentUser.
        /// </summary>
        public async Task<bool> IsUserSignedIn()
        {
            return await AcquireTokenSilentAsync() != null;
        }

        private async Task<UserContext> AcquireTokenSilentAsync()
        {
            // Only accounts for the sign-up/sign-in policy are looked up, and the first one is
            // used.
            var accounts = await m_PCA.GetAccountsAsync(B2CSettings.PolicySignUpSignIn);
            var account = accounts.FirstOrDefault();
            if (account == null)
                return null;
            try
            {
                var result = await m_PCA.AcquireTokenSilent(B2CSettings.Scopes, account)
                    .WithB2CAuthority(B2CSettings.AuthorityBase + B2CSettings.PolicySignUpSignIn)
                    .ExecuteAsync();
                return SetCurrentUser(result);
            }
            catch (MsalUiRequiredException)
            {
                return null;
            }
        }

        private async Task<UserContext> AcquireInteractiveAsync(string policy)
        {
            // The cached account for this policy is passed as a hint; FirstOrDefault gives null
            // when none is cached.
            var accounts = await m_PCA.GetAccountsAsync(policy);
            var result = await m_PCA.AcquireTokenInteractive(B2CSettings.Scopes)
                .WithAccount(accounts.FirstOrDefault())
                .WithB2CAuthority(B2CSettings.AuthorityBase + policy)
                .WithParentActivityOrWindow(m_Parent)
                .ExecuteAsync();
            return SetCurrentUser(result);
        }

        private static UserContext SetCurrentUser(AuthenticationResult result)
        {
            // The id token's payload is base64url-encoded JSON with the user's claims.
            var payload = result.IdToken.Split('.')[1].Replace('-', '+').Replace('_', '/');
            // Base64 decoding needs a length that is a multiple of 4. Example: a 22-character
            // segment gets (4 - 22 % 4) % 4 = 2 padding characters, and a 24-character one gets 0.
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            var claims = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
            // The oid claim is preferred as the user identifier, and sub is used only when oid is
            // absent; the access token is kept alongside the claims.
            CurrentUser = new UserContext
            {
                UserIdentifier = (string)claims["oid"] ?? (string)claims["sub"],
                GivenName = (string)claims["given_name"],
                FamilyName = (string)claims["family_name"],
                AccessToken = result.AccessToken
            };
            return CurrentUser;
        }
    }
}
