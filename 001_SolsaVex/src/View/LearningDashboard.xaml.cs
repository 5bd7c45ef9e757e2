/*
 * Builds a Xamarin.Forms dashboard page whose list of learning options each carries the method to
 * run when tapped, and binds the page to one VMDashboard instance. Each time the page appears, it
 * checks the server status and sets the view model's error text and flag from the reply. Tapped
 * options, a voice command button, a benefit banner and a classroom list all push pages onto this
 * page's navigation stack. The job search option expects the page to sit directly inside a
 * CarouselPage.
 */
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.QuavoVo;
using SolsaVex.View.LearningPlaces;
using SolsaVex.View.MCQAndExam;
using SolsaVex.View.VirtualClassRoom;
using SolsaVex.ViewModel;
using SQLite;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LearningDashboard : ContentPage
    {
        /// <summary>
        /// Created with the field, so the options can be added to it in the constructor before it
        /// becomes the binding context.
        /// </summary>
        VMDashboard m_ViewModel = new VMDashboard();

        public LearningDashboard()
        {
            InitializeComponent();
            InitializeDashboardOptions();
            this.BindingContext = m_ViewModel;

            // Analytics Section
            AppEvents.Instance.LogScreenviews("LearningDashboard");
        }

        void InitializeDashboardOptions()
        {
            // Each OptionItem gets its handler in the constructor, and LearningPlaces_ItemTapped
            // later calls that handler, so a tap runs the matching method below.
            m_ViewModel.OptionsGroups.Add(new OptionsGroup(CBResource.OptionGroupLearning)
            {
                new OptionItem(ExamsAndResultskHandler){ Name= CBResource.OptioTitleExams , Details=CBResource.OptionDescriptionExams},
                new OptionItem(ResultHistoryHandler){ Name= CBResource.OptioTitleHistory , Details=CBResource.OptionDescriptionHistory},
                new OptionItem(LearningPlacesHandler){ Name= CBResource.OptionTitleLearningPlaces , Details=CBResource.OptionDescriptionLearningPlaces},
                new OptionItem(SearchJobHandler){ Name= CBResource.OptioTitleJobSearch , Details=CBResource.OptionDescriptionJobSearch},
            });
        }

        void SearchJobHandler()
        {
            // Expects the parent to be a CarouselPage with at least two children, and switches to
            // the second one.
            CarouselPage dashboard = this.Parent as CarouselPage;
            dashboard.CurrentPage = dashboard.Children[1];
        }

        void ExamsAndResultskHandler()
        {
            Navigation.PushAsync(new ExamsAndResults() { Title = CBResource.OptioTitleExams });

        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            WekupServer();
        }

        /// <summary>
        /// Declared async void so OnAppearing can start it without awaiting it; the page stays
        /// usable while the status request is pending.
        /// </summary>
        async void WekupServer()
        {
            // Starts as true, so both an exception and any reply other than the expected marker
            // string leave the error shown.
            bool bError = true;
            try
            {
                var result = await WebManager.GetServerStatusAsync();
                if(result == "SolsaVex_Server")
                {
                    bError = false;
                }
            }
            catch (Exception ex)
            {
            }
            // The message is also cleared when the server is reachable, which hides an error left
            // over from an earlier appearance.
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

        void ResultHistoryHandler()
        {
            Navigation.PushAsync(new ResultHistory() { Title = CBResource.PageTitleHistory });

        }

        void LearningPlacesHandler()
        {
            Navigation.PushAsync(new LearningPlacesDashboard() { Title = CBResource.OptionTitleLearningPlaces });

        }

        void LearningPlaces_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            OptionItem item = e.Item as OptionItem;
            // A tapped item that is not an OptionItem is ignored.
            if(item != null)
            {
                item.Handler();
            }
        }

        async void ViceButtonClickedAsync(System.Object sender, System.EventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            // The button is disabled just above and re-enabled after this await, so a second tap
            // cannot start another recognition while one is running.
            string UserVoiceCommand = await PlatformD.Instance.StartSpeechToText();
            ((Button)sender).IsEnabled = true;

            // Recognised text must equal a phrase exactly, including case, and text matching none
            // of them does nothing. Three different phrases open the same job list. The phrases
            // differ, so at most one branch runs.
            if(UserVoiceCommand == "open search job")
            {
                await Navigation.PushAsync(new JobList() { Title = CBResource.TitleSearchJobs });
            }
            if (UserVoiceCommand == "open job")
            {
                await Navigation.PushAsync(new JobList() { Title = CBResource.TitleSearchJobs });
            }
            if (UserVoiceCommand == "let's open search job")
            {
                await Navigation.PushAsync(new JobList() { Title = CBResource.TitleSearchJobs });
            }
            if (UserVoiceCommand == "open favourite job")
            {
                await Navigation.PushAsync(new FevoriteJobList() { Title = "Fevorite Job" });
            }
            if (UserVoiceCommand == "open setting")
            {
                await Navigation.PushAsync(new Settings() { Title = CBResource.PageTitleSettings });
            }

            if (UserVoiceCommand == "open history")
            {
                await Navigation.PushAsync(new ResultHistory() { Title = CBResource.PageTitleHistory });
            }
            if (UserVoiceCommand == "open my profile")
            {
                await Navigation.PushAsync(new UserProfile() { Title = "Your Profile" });

            }
        }

        void KnowMore_Clicked(System.Object sender, System.EventArgs e)
        {
            // Opens the benefit link held by the view model in a web page with ads turned off.
            VMWebPage vmWebPage = new VMWebPage() { WebPageURL = m_ViewModel.BenifitUrl, ShowAds = false };
            this.Navigation.PushAsync(new WebPage(vmWebPage));
        }

        void Dissmiss_Clicked(System.Object sender, System.EventArgs e)
        {
            // Saving the ID in settings records that this benefit was dismissed, and the banner is
            // then hidden on this page.
            SettingsManager.DissmissedBenifitID = m_ViewModel.BenifitId;
            Benifit.IsVisible = false;
        }

        private void ClassroomSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first selected item is used; a cleared selection gives null and nothing
            // happens.
            ClassRoom classRoom = e.CurrentSelection.FirstOrDefault() as ClassRoom;
            if(classRoom != null)
            {
                Navigation.PushAsync(new ClassContent(classRoom) { Title = classRoom.Name });
                // The push is not awaited, so marking the classroom as accessed and refreshing the
                // list begin right after navigation starts.
                ResultManager.MarkClassRoomAccessed(classRoom);
                m_ViewModel.MyClassRooms.RefreshListAsync();
            }
        }

        void OnAddClassroom(System.Object sender, System.EventArgs e)
        {
            Navigation.PushAsync(new SearchClassRooms() { Title="Search Class Rooms" });
        }
    }
}
