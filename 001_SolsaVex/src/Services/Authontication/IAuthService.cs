/*
 * Authentication contract: sign-in returns a SignInResult, while sign-out, profile edit and
 * password reset each return a UserContext.
 */
using System.Threading.Tasks;

namespace SolsaVex.Services.Authontication
{
    public interface IAuthService
    {
        void SetParent(object parent);

        Task<SignInResult> SignInAsync();

        Task<UserContext> SignOutAsync();

        Task<UserContext> EditProfileAsync();

        Task<UserContext> ResetPasswordAsync();

        Task<bool> IsUserSignedIn();
    }
}
