/*
 * Hosts a master-detail shell whose menu list drives navigation in the detail stack `m_NavPage`.
 * Tapping a menu item either opens a feedback action sheet or pops the stack to its root and then
 * does one of three things: logs off, selects a dashboard carousel child, or pushes a page built
 * from the item's type. The injected app manager is told about logoff after any sign-out. Feedback
 * answers lead to the store review page, an email, or `FeedbackManager` state updates.
 */
using System;

using Plugin.Messaging;
using Plugin.StoreReview;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SolsaVex.AppLogic;

using SolsaVex.Services;
using SolsaVex.Services.Authontication;

using SolsaVex.View.UX;

namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        #region "Global variables"

        /// <summary>
        /// Set once in the constructor and used only to report logoff.
        /// </summary>
        IAppManager m_LoginManager;

        #endregion

        #region "Constructor"

        public MainPage(IAppManager LoginManager)
        {
            InitializeComponent();

            m_LoginManager = LoginManager;

            // Subscribing after InitializeComponent means the XAML-built menu list already exists.
            MasterPage.ListView.ItemTapped += ListView_ItemTapped;
        }

        #endregion

        #region "Event handling"

        async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            #region "Runtime validations"

            // Taps on anything other than a MainPageMenuItem are ignored.
            if (!(e.Item is MainPageMenuItem item))
            {
                return;
            }

            #endregion

            // Items are matched by their resource title strings, so these titles must stay
            // distinct from each other.
            if (item.Title == CBResource.TitleFeedback)
            {
                ShowFeedBack();
            }
            else
            {
                // Every non-feedback branch starts from the root page, and Home relies on that
                // root being a CarouselPage.
                await m_NavPage.PopToRootAsync();

                if (item.Title == CBResource.TitleLogoff)
                {
                    IAuthService AuthService = DependencyService.Get<IAuthService>();

                    // Signing out only applies to an active session, but OnUserLogoff runs either
                    // way.
                    if (await AuthService.IsUserSignedIn())
                    {
                        await AuthService.SignOutAsync();
                    }

                    m_LoginManager.OnUserLogoff();
                }
                else if (item.Title == CBResource.TitleHome)
                {
                    CarouselPage dashboard = m_NavPage.CurrentPage as CarouselPage;

                    // For example, UserType "Employee" selects the second carousel child, and any
                    // other value selects the first.
                    dashboard.CurrentPage = dashboard.Children[SettingsManager.UserType == "Employee" ? 1 : 0];
                }
                else
                {
                    // TargetType needs a public parameterless constructor and must derive from
                    // Page, or the creation or the cast throws.
                    Page Page = (Page)Activator.CreateInstance(item.TargetType);
                    Page.Title = item.Title;

                    await m_NavPage.PushAsync(Page);
                }

                // Closing the menu and clearing the selection lets the same item be tapped again;
                // the feedback branch skips this step.
                IsPresented = false;
                MasterPage.ListView.SelectedItem = null;
            }
        }

        #endregion

        #region "Private methods"

        private async void ShowFeedBack()
        {
            string PositiveResponse = CBResource.FeedbackPositive;
            string NegativeResponse = CBResource.FeedbackNigative;
            string NeverAskMeResponse = CBResource.FeedBackNeverAskMe;

            string Response = await DisplayActionSheet(CBResource.FeedbackTitle, CBResource.FeedbackCancelText, null,
                                                        new string[3] { PositiveResponse, NegativeResponse, NeverAskMeResponse });

            // A response that matches none of the four strings records nothing.
            if (Response == NeverAskMeResponse)
            {
                FeedbackManager.NeverAskMeFeedBack();
            }
            else if (Response == PositiveResponse)
            {
                CrossStoreReview.Current.OpenStoreReviewPage("com.ZalratorLorsator.SolsaVex");
                FeedbackManager.NotifySubmitFeedBack();
            }
            else if (Response == NegativeResponse)
            {
                IEmailTask EmailTask = CrossMessaging.Current.EmailMessenger;

                if (EmailTask.CanSendEmail)
                {
                    EmailMessageBuilder MessageBuilder = new EmailMessageBuilder()
                                                                .To("feedback@solsavex.example")
                                                                .Subject(CBResource.FeedbackSubject)
                                                                .Body(CBResource.FeedbackBody);

                    EmailTask.SendEmail(MessageBuilder.Build());
                }

                // Submission is recorded even when the device cannot send email.
                FeedbackManager.NotifySubmitFeedBack();
            }
            else if (Response == CBResource.FeedbackCancelText)
            {
                FeedbackManager.FeedbackCancled();
            }
        }

        #endregion
    }
}
