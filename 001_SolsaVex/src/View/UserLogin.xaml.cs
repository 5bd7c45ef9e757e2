/*
 * Login page that hands control to the injected app manager once a user is signed in, either
 * already, through the auth service or as a guest. Each time the page appears it asks the auth
 * service whether a session exists, and the result decides whether the manager is notified or the
 * login choices are shown. The login button needs a network connection; it then runs sign-in, an
 * optional password reset, a pending referral and the stored user name before notifying the
 * manager. The bound view model holds the flags that toggle the spinner and option panels.
 */
using SolsaVex.AppLogic;
using SolsaVex.QuavoVo;
using SolsaVex.Services.Authontication;
using SolsaVex.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Plugin.Connectivity;


namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserLogin : ContentPage
    {
        private VMUserLogin m_ViewModel = new VMUserLogin();
        private IAppManager m_LoginManager;
        public UserLogin(IAppManager LoginManager)
        {
            InitializeComponent();   
            m_LoginManager = LoginManager;
            this.Title = CBResource.PageTitleLogin;
            // The view model is the binding context, so its ShowActivity and option flags drive
            // what the page shows.
            this.BindingContext = m_ViewModel;

            var tap_PrivacyPolicy = new TapGestureRecognizer();
            tap_PrivacyPolicy.Tapped += (s, e) =>
            {
                // The privacy page address is the server URL followed by the fixed path
                // /Home/Privacy.
                Browser.OpenAsync(new Uri(PlatformD.Instance.GetServerURL() + "/Home/Privacy"));
            };
            LblPrivacyPolicy.GestureRecognizers.Add(tap_PrivacyPolicy);
            AppEvents.Instance.LogScreenviews("UserLogin");
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            GetLoginStatus();
        }
        private async void OnLoginCickedAsync(object sender, EventArgs e)
        {
            if(!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert("Alert", CBResource.SMInternateNotAvailable, "OK");
                return;
            }    
            (sender as Button).IsEnabled = false;
            m_ViewModel.ShowActivity = true;
            m_ViewModel.ShowLoginOptions = false;
            try
            {
                IAuthService AuthService = DependencyService.Get<IAuthService>();
                SignInResult Result = await AuthService.SignInAsync();
                
                // Run the password reset flow when the user asked for it
                if (Result.ForgotPassword)
                {
                    // The reset result replaces the sign-in context, so the user name below is
                    // read from the reset context.
                    Result.Context = await AuthService.ResetPasswordAsync();
                }
                
                #region Load user information
                // Set user's referal id
                if ((SettingsManager.RefererID != "") && (PlatformD.Instance.SetReferral(SettingsManager.RefererID) == true))
                    SettingsManager.RefererID = "";

                SettingsManager.UserName = Result.Context.GivenName + " " + Result.Context.FamilyName;           
                m_LoginManager.OnUserLoginAsync();
                FeedbackManager.NotifyLogin();

                #endregion Load user information
            }
            catch (Exception ex)
            {
            }
            finally
            {
                // Runs on success and on any exception, so the spinner is hidden and the options
                // return either way.
                m_ViewModel.ShowLoginOptions = true;
                m_ViewModel.ShowActivity = false;
                (sender as Button).IsEnabled = true;
            }
        }
        async void GetLoginStatus()
        {
            bool bUserAlreadyLoggedIn = false;
            try
            {
                IAuthService AuthService = DependencyService.Get<IAuthService>();
                // If this throws, the flag stays false and the login options are shown.
                bUserAlreadyLoggedIn = await AuthService.IsUserSignedIn();

            }
            catch (Exception ex)
            {

            }
            m_ViewModel.ShowActivity = false;
            if (bUserAlreadyLoggedIn)
            {
                m_LoginManager.OnUserLoginAsync();
            }
            else
            {
                // If the device has the Dynamic Link service, do not display "Continue as Guest"
                m_ViewModel.ShowGuestOptions = !DynamicLinkManager.IsDynamicLinkAvailable();
                m_ViewModel.ShowLoginOptions = true;
            }
        }
        private void OnLoginGuestCickedAsync(object sender, EventArgs e)
        {
            // The guest flag is stored before the manager is notified.
            SettingsManager.IsGuestLogin = true;
            m_LoginManager.OnUserLoginAsync();
        }
            }
}
