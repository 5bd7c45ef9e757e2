namespace SolsaVex.Services.Authontication
{
    /// <summary>
    /// The signed-in user as the identity provider describes them.
    /// </summary>
    public class UserContext
    {
        public string UserIdentifier { get; set; }
        public string AccessToken { get; set; }
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
    }
}
