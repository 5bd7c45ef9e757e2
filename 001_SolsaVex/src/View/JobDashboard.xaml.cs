/*
 * Dashboard page that offers job search and job posting options, checks whether the server
 * answers, and shows or dismisses a benefit banner. The constructor fills the view model's option
 * groups, binds the view model and logs the screen view. Each time the page appears it pings the
 * server and updates the view model's error fields. Tapping an option runs the handler stored in
 * that item, and the buttons open a web page or record the dismissed benefit.
 */
using SolsaVex.AppLogic;
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobDashboard : ContentPage
    {
        VMDashboard m_ViewModel = new VMDashboard();
        public JobDashboard()
        {
            InitializeComponent();
            InitializeDashboardOptions();
            BindingContext = m_ViewModel;
            AppEvents.Instance.LogScreenviews(nameof(JobDashboard));
        }

        void InitializeDashboardOptions()
        {
            // One group with two items; each OptionItem is given the method to run when it is
            // tapped, which LearningPlaces_ItemTapped later invokes.
            m_ViewModel.OptionsGroups.Add( new OptionsGroup(CBResource.OptionGroupJobs)
            {

                new OptionItem(SearchJobHandler)
                {
                    Name = CBResource.OptioTitleJobSearch,
                    Details = CBResource.OptionDescriptionJobSearch
                },
                 new OptionItem(ContributeHandler)
                 {
                    Name = CBResource.OptioTitleJobPost,
                    Details = CBResource.OptionDescriptionJobPost
                 }
            }
            );
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            WekupServer();
        }

        /// <summary>
        /// Being async void, it is not awaited by OnAppearing, so the error fields update whenever
        /// the reply arrives.
        /// </summary>
        async void WekupServer()
        {
            // Starts as true so that any exception or unexpected reply reports the server as
            // unreachable; only the exact reply "SolsaVex_Server" clears it.
            bool bError = true;
            try
            {
                string result = await WebManager.GetServerStatusAsync();
                if (result=="SolsaVex_Server")
                {
                    bError = false;
                }
            }
            catch (Exception )
            {
            }
            // Both branches set the message and the flag, so a later successful check clears an
            // error shown by an earlier one.
            if (bError)
            {
                m_ViewModel.ErrorMessage = CBResource.ServerNotReachable;
                m_ViewModel.ShowError = true;
            }
            else
            {
                m_ViewModel.ErrorMessage = "";
                m_ViewModel.ShowError = false;
            }
        }
        
        void SearchJobHandler()
        {
            Navigation.PushAsync(new JobListTabs() { Title = CBResource.TitleSearchJobs });
        }

        void ContributeHandler()
        {
            // The post form is the AddJob path on the configured server, shown in an in-app web
            // page with ads turned off.
            string postJobURl = PlatformD.Instance.GetServerURL() + "/Home/AddJob";

            VMWebPage viewModel = new VMWebPage
            {
                WebPageURL = postJobURl,
                ShowAds = false
            };
            Navigation.PushAsync(new WebPage(viewModel));
        }

        void LearningPlaces_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Tapped items that are not OptionItem are ignored.
            if (e.Item is OptionItem item)
            {
                item.Handler.Invoke();
            }
        }

        void KnowMore_Clicked(object sender, EventArgs e)
        {
            VMWebPage viewModel = new VMWebPage
            {
                WebPageURL = m_ViewModel.BenifitUrl,
                ShowAds = false
            };
            Navigation.PushAsync(new WebPage(viewModel));
        }

        void Dissmiss_Clicked(object sender, EventArgs e)
        {
            // Saves the current benefit's ID in settings, then hides the banner on this page.
            SettingsManager.DissmissedBenifitID=m_ViewModel.BenifitId;
            Benifit.IsVisible = false;
        }
    }
}
