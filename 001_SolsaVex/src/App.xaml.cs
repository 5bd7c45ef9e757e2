/*
 * Sets up the app on launch: it registers the auth service, tracks versions, applies the saved
 * theme, shows the login page and starts looking up a shared page from a dynamic link. The login
 * and logoff screens call back through IAppManager. OnUserLoginAsync swaps in the main page,
 * awaits the shared-page task once and pushes its result, then sends the messaging token.
 * Lifecycle hooks time each session and log its minutes on sleep.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System.Collections.Generic;
using SolsaVex.AppLogic;
using SolsaVex.QuavoVo;
using SolsaVex.Services;
using SolsaVex.Services.Authontication;

namespace SolsaVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Xamarin.Forms.Application, IAppManager
    {
        /// <summary>
        /// Started in the constructor so the lookup runs while the user logs in.
        /// </summary>
        private Task<Page> m_SharedPageTask;
        /// <summary>
        /// Reset on start and resume, so OnSleep measures only the latest foreground span.
        /// </summary>
        DateTime m_SessionStartTime;

        public App()
        {
            Device.SetFlags(new List<string>() {
                "Shapes_Experimental",
                "Brush_Experimental",
                "Expander_Experimental"
                });
            InitializeComponent();
            DependencyService.Register<B2CAuthService>();
            VersionTracking.Track();
            SolsaVex.AppLogic.SettingsManager.IsGuestLogin = false;
            MainPage = new SolsaVex.View.UserLogin(this);
            ThemeSetting.SetTheme(SettingsManager.CurrentTheam.Equals(Theme.Dark.ToString()) ? Theme.Dark : Theme.Light);
            m_SharedPageTask = FetchSharedPage();
        }

        async Task<Page> FetchSharedPage()
        {
            Page Result = null;
            // Any exception is swallowed, so the task yields null instead of faulting.
            try
            {
                Result = await DynamicLinkManager.GetSharedPageAsync();
            }
            catch { }
            return Result;
        }

        protected override void OnStart()
        {
            m_SessionStartTime = DateTime.Now;
        }

        protected override void OnSleep()
        {
            // Resuming at 10:00 and sleeping at 10:30 logs 30 minutes.
            var duration = DateTime.Now - m_SessionStartTime;
            AppEvents.Instance.LogUserEngagementEvent(duration.TotalMinutes);
        }

        protected override void OnResume()
        {
            m_SessionStartTime = DateTime.Now;
        }

        private async void SendMessagingTokenToServer()
        {
            if (!SettingsManager.IsGuestLogin)
            {

                var token = await PlatformD.Instance.GetMessagingToken();
                // The token is sent only when it differs from the stored one.
                if (SettingsManager.MessagingToken != token)
                {
                    WebManager.SendMessagingTokenToServer(B2CAuthService.CurrentUser.UserIdentifier, token, SolsaVex.Model.ApplicationType.SolsaVex);
                    SettingsManager.MessagingToken = token;
                }
            }
        }

        public async void OnUserLoginAsync()
        {
            MainPage = new SolsaVex.View.MainPage(this);

            if (m_SharedPageTask != null)
            {
                Page sharedPage = await m_SharedPageTask;
                m_SharedPageTask = null; // We only want this to load one time, so after we've loaded it once, clear the task.

                // Assumes MainPage is a MasterDetailPage whose Detail is a NavigationPage.
                if (sharedPage != null)
                    await ((MainPage as MasterDetailPage).Detail as NavigationPage).Navigation.PushAsync(sharedPage);
            }

            // Not awaited, because the method is async void.
            SendMessagingTokenToServer();
        }

        public void OnUserLogoff() {
            SolsaVex.AppLogic.SettingsManager.IsGuestLogin = false;
            MainPage = new SolsaVex.View.UserLogin(this);
        }
    }
}
