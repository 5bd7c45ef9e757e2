/*
 * Shows the details of one Collage passed into the constructor, which also serves as the page's
 * binding context, and handles the actions the page offers. Tapping the website label opens the
 * Collage's URL in a WebPage with ads enabled. Sharing first awaits a dynamic link and then opens
 * the system share sheet. Rating uses a popup: a submit uploads the rating, updates the Collage's
 * totals, and adds or updates a stored RatingRecord. The contact action picks email or phone from
 * the Collage's ApplyOptions.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using SolsaVex.Model;
using SolsaVex.AppLogic;
using SolsaVex.ViewModel;
using System;
using SolsaVex.QuavoVo;
using Plugin.Messaging;

namespace SolsaVex.View.Collages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CollageDetail : ContentPage
    {
        /// <summary>
        /// Every handler reads this Collage, and submitting a rating changes its totals through
        /// UpdateRatings.
        /// </summary>
        Collage m_Collage;
        public CollageDetail(Collage Context)
        {
            InitializeComponent();
            m_Collage = Context;
            BindingContext = Context;

            TapGestureRecognizer Tap = new TapGestureRecognizer();
            Tap.Tapped += (s, e) =>
            {
                VMWebPage webPage = new VMWebPage
                {
                    WebPageURL = m_Collage.URL,
                    ShowAds = true
                };

                Navigation.PushAsync(new WebPage(webPage));
            };
            LblWebsite.GestureRecognizers.Add(Tap);
            AppEvents.Instance.LogScreenviews("CollageDetail");
        }

        async void OnShareCollageClickedAsync(System.Object sender, System.EventArgs e)
        {
            // The link is awaited before the share sheet opens, so the shared request carries it
            // as its Uri.
            string DynamicLink = await DynamicLinkManager.ShareCollage(m_Collage.CollageID);
            await Share.RequestAsync(new ShareTextRequest
            {
                Title = CBResource.SharingCollegeTitle,
                Subject = string.Format(CBResource.SharingCollegeSubject, m_Collage.Name),
                Text = string.Format(CBResource.SharingCollegeMessage,
                                    m_Collage.Name,
                                    m_Collage.TotalRatings,
                                    m_Collage.Address),
                Uri = DynamicLink
            });
            AppEvents.Instance.LogShareEvent("College", m_Collage.Name);
        }
        private void RateCollage_Clicked(object sender, EventArgs e)
        {
            // Resetting to 0 means a submit with no new star choice is rejected by the check in
            // RatingSubmit_Clicked.
            UserRating.Rating = 0;
            RatingPopup.IsVisible = true;
        }

        private void RatingSubmit_Clicked(object sender, EventArgs e)
        {

            if (UserRating.Rating == 0)
            {
                DisplayAlert("Collage Ratings", "Please select valid ratings", "OK");
                return;
            }
            // A stored value of 0 means no earlier rating exists for this Collage. The value is
            // passed to both the upload and UpdateRatings, and it chooses below whether a record
            // is added or updated.
            var PreviousRating = ResultManager.GetRating(m_Collage.CollageID, "Collage");

            WebManager.UploadRatings(new CollageRatingInfo
            {
                CollageID = m_Collage.CollageID,
                PreviousRating = PreviousRating,
                NewRating = (int)UserRating.Rating
            });

            // Update UI
            m_Collage.UpdateRatings(PreviousRating, (int)UserRating.Rating);

            //Remove Popup
            RatingPopup.IsVisible = false;

            // Example: a first rating of 4 finds PreviousRating 0, so a RatingRecord with
            // LastRating 4 is added. A later rating of 2 finds 4 and updates that record to 2.
            if (PreviousRating == 0)
            {
                ResultManager.AddReating(new RatingRecord
                {
                    EntityID = m_Collage.CollageID,
                    EntityType = "Collage",
                    LastRating = (int)UserRating.Rating
                });
            }
            else
            {
                ResultManager.UpdateRating(m_Collage.CollageID, "Collage", (int)UserRating.Rating);
            }

        }

        private void RatingCancel_Clicked(object sender, EventArgs e)
        {
            RatingPopup.IsVisible = false;
        }

        void HandleEmailApplication()
        {
            IEmailTask EmailMessenger = CrossMessaging.Current.EmailMessenger;

            // When the device reports it cannot send email, nothing happens and no message is
            // shown.
            if (EmailMessenger.CanSendEmail)
            {
                var MessegeBuilder = new EmailMessageBuilder()
                                        .To(m_Collage.Email)
                                        .Subject("");

                MessegeBuilder.Body(CBResource.EmailContactBody);

                EmailMessenger.SendEmail(MessegeBuilder.Build());
            }
        }
        async void Contact_ClickedAsync(System.Object sender, System.EventArgs e)
        {
            string Action = "";
            var Options = m_Collage.ApplyOptions;
            // Several options are offered in an action sheet, and a single option is used
            // directly. With none, an alert is shown and Action stays empty, so neither branch
            // below runs.
            if (Options.Count() > 1)
            {
                Action = await DisplayActionSheet(CBResource.Collageoptionpromt, CBResource.JobApplicationCancelText, null, Options);
            }
            else if (Options.Count() == 1)
            {
                Action = Options[0];
            }
            else
            {
                await DisplayAlert(CBResource.DANoContactsAlert, CBResource.DACollageNoContact, CBResource.DANoContactsOK);

            }
            if (Action == CBResource.JobOptionEmail)
            {
                HandleEmailApplication();
            }
            else if (Action == CBResource.JobOptionCall)
            {
                IPhoneCallTask phoneDialer = CrossMessaging.Current.PhoneDialer;

                // Dialing only happens when the device reports it can place calls; otherwise the
                // tap does nothing.
                if (phoneDialer.CanMakePhoneCall)
                {
                    phoneDialer.MakePhoneCall(m_Collage.PhoneNumber);
                }
            }
        }
    }
}
