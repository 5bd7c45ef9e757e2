/*
 * Shows a carousel dashboard that opens on a page chosen by user type. On appearing, it routes any
 * pending notification once per process and may prompt for feedback. The feedback prompt maps the
 * chosen action-sheet button to a FeedbackManager call, opening the store review page or an email
 * draft where needed. The share and alert handlers send a referral link through the system share
 * sheet or push the alert list.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ImageCircle.Forms.Plugin.Abstractions;

using SolsaVex.AppLogic;
using SolsaVex.Services;
using Plugin.Messaging;
using Xamarin.Essentials;
using Plugin.StoreReview;
using SolsaVex.QuavoVo;

namespace SolsaVex.View.UX
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardEx : CarouselPage
    {
        /// <summary>
        /// Static, so it is shared by all instances: a notification is handled only on the first
        /// appearance of any dashboard in the process.
        /// </summary>
        static bool m_HandleNotification = true;
        public DashboardEx ()
		{
			InitializeComponent ();

            Title = CBResource.AppName;

            // Employees start on the second child and everyone else on the first, so the XAML must
            // define at least two children.
            this.CurrentPage = this.Children[SettingsManager.UserType == "Employee" ? 1 : 0];

            AppEvents.Instance.LogScreenviews("DashboardEx");
        }

        protected override void OnAppearing()
		{
            base.OnAppearing();
            // The flag is cleared below even when no page is pending, so later appearances never
            // check again.
            if (m_HandleNotification)
            {
                string page = "";
                string pageId = "";
                PlatformD.Instance.GetNotificationPage(out page, out pageId);
                if (!string.IsNullOrEmpty(page))
                {
                    NotificationManager noti = new NotificationManager(Navigation);
                    noti.NotificationHandler(page, pageId);
                }
                m_HandleNotification = false;
            }
            // Unlike the notification check, this runs on every appearance.
            if (FeedbackManager.IsFeedBackNeeded()) 
            {
                ShowFeedBack();
            }
        }

        async void ShowFeedBack()
        {
            // The result is the text of the tapped button, so it is matched against the same
            // resource strings; a value matching none of them records nothing.
            string selection = await DisplayActionSheet(CBResource.FeedbackTitle, CBResource.FeedbackCancelText, null, CBResource.FeedbackPositive, CBResource.FeedbackNigative, CBResource.FeedBackNeverAskMe);
            if (selection == CBResource.FeedBackNeverAskMe) 
            {
                FeedbackManager.NeverAskMeFeedBack();
            } 
            else if (selection == CBResource.FeedbackPositive) 
            {
                CrossStoreReview.Current.OpenStoreReviewPage("com.example.SolsaVex");
                FeedbackManager.NotifySubmitFeedBack();
            } 
            else if (selection == CBResource.FeedbackNigative) 
            {
                var messenger = CrossMessaging.Current.EmailMessenger;
                if (messenger.CanSendEmail) {
                    var builder = new EmailMessageBuilder()
                    .To("feedback@appmaker.example")
                    .Subject(CBResource.FeedbackSubject)
                    .Body(CBResource.FeedbackBody);

                    messenger.SendEmail(builder.Build());
                }
                // The feedback is counted as submitted even when the device cannot send email.
                FeedbackManager.NotifySubmitFeedBack();
            } 
            else if (selection == CBResource.FeedbackCancelText) 
            {
                FeedbackManager.FeedbackCancled();
            }
        }

        async void OnShareClickedAsync(object sender, EventArgs e)
        {
            // The referral link is awaited before the share sheet opens.
            ShareTextRequest request = new ShareTextRequest
            {
                Title = CBResource.SharingAppTitle,
                Subject = CBResource.SharingAppSubject,
                Text = CBResource.SharingAppMessage,

                Uri = await DynamicLinkManager.ShareRefferalLink()
            };

            await Share.RequestAsync(request);
            AppEvents.Instance.LogShareEvent("Application", "0");
        }

        void OnAlertClickedAsync(object sender, EventArgs e)
        {
            // The push is not awaited, so the handler returns before navigation completes.
            Navigation.PushAsync(new AlertList() { Title = CBResource.LabelTextListOfAlert });
        }
    }
}
