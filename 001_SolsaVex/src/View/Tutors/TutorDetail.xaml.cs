/*
 * Shows one tutor and lets the user share, rate, visit or contact them. The constructor stores the
 * tutor in a field and binds the page to it, and every handler then reads that same object. A
 * rating goes through a popup: submitting it uploads the old and new values, updates the tutor
 * object, and saves the rating locally. That saved rating is then read back as the previous value
 * the next time this tutor is rated.
 */
using System;
using SolsaVex.Model;
using SolsaVex.QuavoVo;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Messaging;
using System.Linq;
using SolsaVex.ViewModel;
using SolsaVex.AppLogic;
using Xamarin.Essentials;

namespace SolsaVex.View.Tutors
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorDetail : ContentPage
    {
        Model.Tutor m_Tutor;

        public TutorDetail(Model.Tutor Context)
        {
            InitializeComponent();
            m_Tutor = Context;
            BindingContext = Context;
            AppEvents.Instance.LogScreenviews("TutorDetail");
        }

        private async void OnShareTutorClickedAsync(object sender, EventArgs e)
        {
            // The dynamic link is awaited before the request is built, so the share sheet always
            // gets the link as its Uri.
            string DynamicLink = await DynamicLinkManager.ShareTutor(m_Tutor.TutorID);
            var Request = new ShareTextRequest();
            Request.Title = CBResource.SharingTutorTitle;
            Request.Subject = string.Format(CBResource.SharingTutorSubject, m_Tutor.Name);
            // The format arguments go in this order: name, total ratings, address. The resource
            // string must use placeholders 0 to 2 to match.
            Request.Text = string.Format(CBResource.SharingTutorMessage, m_Tutor.Name, m_Tutor.TotalRatings, m_Tutor.Address);
            Request.Uri = DynamicLink;
            await Share.RequestAsync(Request);
            AppEvents.Instance.LogShareEvent("Tutor", m_Tutor.Name);
        }

        private void RateTutor_Clicked(object sender, EventArgs e)
        {
            // The rating is reset on every open because submit treats 0 as "nothing selected".
            UserRating.Rating = 0;
            RatingPopup.IsVisible = true;
        }

        private void RatingSubmit_Clicked(object sender, EventArgs e)
        {
            if (UserRating.Rating == 0)
            {
                DisplayAlert("Tutor Ratings", "Please select valid ratings", "OK");
            }
            else
            {
                // A result of 0 means no rating is stored for this tutor; the branch below relies
                // on that.
                int PreviousRating = ResultManager.GetRating(m_Tutor.TutorID, "Tutor"); // Get the previous rating (if existing)
                WebManager.UploadRatings(new TutorRatingInfo()
                {
                    TutorID = m_Tutor.TutorID,
                    PreviousRating = PreviousRating,
                    NewRating = ((int)UserRating.Rating)
                });
                
                // The local tutor gets the same previous and new values that were uploaded, so the
                // page reflects the change without reloading.
                m_Tutor.UpdateRatings(PreviousRating, (int)UserRating.Rating);
                RatingPopup.IsVisible = false;
                // With no stored rating a new record is added. Otherwise the existing record,
                // keyed by tutor ID and the "Tutor" type, is overwritten. For example, rating 3
                // and then 5 stores 3 and then replaces it with 5.
                if (PreviousRating == 0)
                {
                    ResultManager.AddReating(new RatingRecord()
                    {
                        EntityID = m_Tutor.TutorID,
                        EntityType = "Tutor",
                        LastRating = ((int)UserRating.Rating)
                    });
                }
                else
                {
                    ResultManager.UpdateRating(m_Tutor.TutorID, "Tutor", ((int)UserRating.Rating));
                }
            }
        }

        private void RatingCancel_Clicked(object sender, EventArgs e)
        {
            RatingPopup.IsVisible = false;
        }

        private async void VisitWebsite_ClickedAsync(object sender, EventArgs e)
        {
            VMWebPage VM = new VMWebPage()
            {
                WebPageURL = m_Tutor.URL,
                ShowAds = true
            };
            await Navigation.PushAsync(new WebPage(VM));
        }

        void HandleEmailApplication()
        {
            var emailMessenger = CrossMessaging.Current.EmailMessenger;
            // If the device cannot send email, nothing happens and the user sees no message.
            if (emailMessenger.CanSendEmail)
            {
                // Send simple e-mail to single receiver without attachments, CC, or BCC.
                var emailMessageBuilder = new EmailMessageBuilder()
                  .To(m_Tutor.Email)
                  .Subject("");

                emailMessageBuilder.Body(CBResource.EmailContactBody);

                emailMessenger.SendEmail(emailMessageBuilder.Build());
            }
        }

        private async void Contact_ClickedAsync(object sender, EventArgs e)
        {
            string Action = "";

            string[] Options = m_Tutor.ApplyOptions;

            // With several contact options the user picks one from an action sheet, and a single
            // option is used directly. With none, an alert is shown and Action stays empty.
            if (Options.Count() > 1)
            {
                Action = await DisplayActionSheet(CBResource.Tutoroptionpromt, CBResource.JobApplicationCancelText, null, Options);
            }
            else if (Options.Count() == 1)
            {
                Action = Options[0];
            }
            else
            {
                await DisplayAlert(CBResource.DANoContactsAlert,
                            CBResource.DATutorNoContact,
                            CBResource.DANoContactsOK);
            }

            // Options are matched by exact string equality with the resource texts, so
            // ApplyOptions must hold those same strings for either branch to run.
            if (Action == CBResource.JobOptionEmail)
            {
                HandleEmailApplication();
            }
            else if (Action == CBResource.JobOptionCall)
            {
                var phoneDialer = CrossMessaging.Current.PhoneDialer;
                // No call is placed when the device cannot dial, and no message is shown.
                if (phoneDialer.CanMakePhoneCall)
                {
                    phoneDialer.MakePhoneCall(m_Tutor.PhoneNumber);
                }
            }
        }
    }
}
