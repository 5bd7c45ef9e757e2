namespace SolsaVex.Services.Authontication
{
    /// <summary>
    /// The outcome of a sign-in: the user, or the request to reset the password.
    /// </summary>
    public class SignInResult
    {
        public bool ForgotPassword { get; set; }
        public UserContext Context { get; set; }
    }
}
