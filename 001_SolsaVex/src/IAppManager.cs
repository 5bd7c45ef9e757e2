namespace SolsaVex
{
    /// <summary>
    /// Runs the app-wide steps when a user signs in or signs out.
    /// </summary>
    public interface IAppManager
    {
        /// <summary>
        /// Once user successfully signed in using thrid party authentication provider, 
        /// this method will make a call to remote SolsaVex MS database to user select user "role" and rest user profile info.
        /// until this process successfully done, user will not be able to login it to the app.
        /// </summary>
        void OnUserLoginAsync();

        /// <summary>
        /// On user logoff external components like main page changes etc will execute
        /// </summary>
        void OnUserLogoff();
    }
}
