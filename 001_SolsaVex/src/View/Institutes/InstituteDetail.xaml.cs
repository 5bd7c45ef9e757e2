/*
 * Shows one institute on a Xamarin.Forms page bound directly to it, and lets the user share a link
 * to it, rate it, open its website in an in-app page, or contact it by email or phone. Every
 * handler reads the institute held in the field set by the constructor. Rating goes through a
 * popup: opening it resets the control to zero, and submitting uploads the old and new values,
 * updates the institute, then stores the rating locally as a new or an updated record.
 */
using System;
using System.Linq;
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.ViewModel;
using Plugin.Messaging;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.Institutes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InstituteDetail : ContentPage
    {
        private Institute m_Institute;
        public InstituteDetail (Institute Context)
		{
			InitializeComponent ();
            m_Institute = Context;
            BindingContext = Context;
            QuavoVo.AppEvents.Instance.LogScreenviews("InstituteDetail");
        }

        async void OnShareInstituteClickedAsync(object sender, EventArgs e)
        {
            // The link is awaited before the share sheet opens so it can be passed as the shared
            // Uri alongside the name, rating count and address.
            string Link = await DynamicLinkManager.ShareInstitute(m_Institute.InstituteID);
            await Share.RequestAsync(new ShareTextRequest
            {
                Title = CBResource.SharingInstituteTitle,
                Subject = string.Format(CBResource.SharingInstituteSubject, m_Institute.Name),
                Text = string.Format(CBResource.SharingInstituteMessage, m_Institute.Name, m_Institute.TotalRatings, m_Institute.Address),
                Uri = Link
            });
            QuavoVo.AppEvents.Instance.LogShareEvent("Institute", m_Institute.Name);
        }


        void RateInstitute_Clicked(object sender, EventArgs e)
        {
            // Resetting to zero makes submit reject the popup until the user picks a value, so a
            // value left from an earlier opening is not resent.
            UserRating.Rating = 0;
            RatingPopup.IsVisible = true;
        }

        void RatingSubmit_Clicked(object sender, EventArgs e)
        {
            if (UserRating.Rating == 0)
            {
                DisplayAlert("Institute Ratings", "Please select valid ratings", "OK");
                return;
            }
            // Both this stored value and the new one are passed to the upload and to
            // UpdateRatings.
            int PreviousRating = ResultManager.GetRating(m_Institute.InstituteID, "Institute");
            
            WebManager.UploadRatings(new InstituteRatingInfo() { InstituteID = m_Institute.InstituteID, PreviousRating = PreviousRating, NewRating = (int)UserRating.Rating });

            m_Institute.UpdateRatings(PreviousRating, (int)UserRating.Rating);

            RatingPopup.IsVisible = false;


            // A stored value of zero means no local record exists, so one is added. Otherwise the
            // existing record is overwritten, and the next submit reads that value back as its
            // previous rating, e.g. rating 3 then 5 sends previous 3, new 5.
            if (PreviousRating == 0)
                ResultManager.AddReating(new RatingRecord
                {
                    EntityID = m_Institute.InstituteID,
                    EntityType = "Institute",
                    LastRating = (int)UserRating.Rating
                });
            else
                ResultManager.UpdateRating(m_Institute.InstituteID, "Institute", (int)UserRating.Rating);

        }

        void RatingCancel_Clicked(object sender, EventArgs e)
        {
            RatingPopup.IsVisible = false;
        }

        async void VisitWebsite_ClickedAsync(object sender, EventArgs e)
        {
            VMWebPage VM = new VMWebPage()
            {
                WebPageURL = m_Institute.URL,
                ShowAds = true
            };

            await Navigation.PushAsync(new WebPage(VM));
        }

        void HandleEmailApplication()
        {

            var emailMessenger = CrossMessaging.Current.EmailMessenger;
            if (emailMessenger.CanSendEmail)
            {
                // Send simple e-mail to single receiver without attachments, bcc, cc etc.
                var email = new EmailMessageBuilder()
                  .To(m_Institute.Email)
                  .Subject("");
                // The subject is empty and the body comes from resources; if the device cannot
                // send email, nothing happens and the user is not told.
                email.Body(CBResource.EmailContactBody);
                emailMessenger.SendEmail(email.Build());
            }
        }

        async void Contact_ClickedAsync(object sender, EventArgs e)
        {
            // An empty choice, the cancel text or a dismissed sheet matches neither branch below,
            // so the handler ends without acting.
            var Action = "";
            var Options = m_Institute.ApplyOptions;
            // A single option skips the sheet. Options only trigger an action when they equal the
            // email or call resource strings exactly.
            if (Options.Count() > 1)
            {
                Action = await DisplayActionSheet(CBResource.Instituteoptionpromt, CBResource.JobApplicationCancelText, null, Options);
            }
            else if (Options.Count() == 1)
            {
                Action = Options[0];
            }
            else
            {
                await DisplayAlert(CBResource.DANoContactsAlert, CBResource.DAInstituteNoContact, CBResource.DANoContactsOK);
            }

            if (Action == CBResource.JobOptionEmail)
            {
                HandleEmailApplication();
            }
            else if (Action == CBResource.JobOptionCall)
            {
                var phoneDialer = CrossMessaging.Current.PhoneDialer;
                // If the device cannot place calls, the choice is ignored silently.
                if (phoneDialer.CanMakePhoneCall)
                {
                    // Make a phone call to the specified number
                    phoneDialer.MakePhoneCall(m_Institute.PhoneNumber);
                }
            } 
        }

    }
}
