/*
 * Shows one job and lets the user save it, share it or apply for it. The constructor binds the
 * job, sets the star icon from the saved-job store and logs a screen view. Apply asks which of the
 * job's apply options to use and sends the user to email, an in-app web page or the phone dialer.
 * The email path builds its message from resource strings and settings. Save toggles the job in
 * ResultManager, swaps the icon and broadcasts an STT message.
 */
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.QuavoVo;
using SolsaVex.View;
using SolsaVex.ViewModel;
using Plugin.Messaging;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JobDetails : ContentPage
    {
        /// <summary>
        /// The job on display; every handler reads its ID, contact details and apply options from
        /// here.
        /// </summary>
        Job m_Job;
        public JobDetails(Job Context)
        {
            InitializeComponent();

            m_Job = Context;
            BindingContext = Context;

            ManageJobImage();
            AppEvents.Instance.LogScreenviews("JobDetails");
        }

        /// <summary>
        /// A filled star means the job is in ResultManager's saved list and a bordered star means
        /// it is not; Save_Clicked keeps the same mapping.
        /// </summary>
        public void ManageJobImage()
        {
            if (ResultManager.IsJobSaved(m_Job.JobID))
            {
                SaveJobImage.Source = "Star.xml";
            }
            else
            {
                SaveJobImage.Source = "StarBorder.xml";
            }
        }

        private async void HandleEmailApplicationAsync()
        {
            //A CHECK IF THE USER HAVE RESUME FILE, IF NOT PUMP HIM TO EDIT PROFILE
            if (SettingsManager.ResumeFileName == "")
            {
                bool openProfile = await DisplayAlert(CBResource.DisplayAlertSendMail, CBResource.DisplayAlertMassage,
                    CBResource.TextOK, CBResource.DisplayAlertSkip);
                // OK opens the profile editor and returns without sending; Skip falls through and
                // sends the mail without an attachment.
                if (openProfile)
                {
                    await Navigation.PushAsync(new EditUserProfile(new VMUserProfile()) { Title = "Edit Profile" });
                    return;
                }
            }

            var messager = CrossMessaging.Current.EmailMessenger;
            // When the device cannot send email, nothing happens and no message is shown.
            if (messager.CanSendEmail)
            {
                string mailBody = CBResource.EmailMassage;

                var mailbuilder = new EmailMessageBuilder()
                    .To(m_Job.Email)
                    .Subject(string.Format(CBResource.EmailSubject,m_Job.Position));

                if (SettingsManager.ResumeFileName != "")
                {
                    mailbuilder.WithAttachment(SettingsManager.ResumeFileName, "Document");
                    mailBody += CBResource.EmailAttachmentBody;
                }

                mailBody += CBResource.EmailAttachmentBody2
                    + CBResource.EmailAttachmentBody3;

                // The name "UNKNOWN" means no user name is set, so the body ends with a period
                // instead of a signature.
                if (SettingsManager.UserName != "UNKNOWN")
                {
                    mailBody += ",\n" + SettingsManager.UserName;
                }
                else
                {
                    mailBody += '.';
                }

                // The body ends with a note pointing to the server's add-job page, built from the
                // platform's server URL.
                mailBody += CBResource.EmailBodyNote + PlatformD.Instance.GetServerURL() + "/Home/AddJob";

                mailbuilder.Body(mailBody);

                messager.SendEmail(mailbuilder.Build());
            }
        }

        private async void OnShareJobClickedAsync(object sender, EventArgs e)
        {
            // The link is awaited first so the share sheet can carry it as its Uri; the share
            // event is logged only after the sheet call completes.
            string shortLink = await DynamicLinkManager.ShareJob(m_Job.JobID);

            var shareRequest = new ShareTextRequest();
            shareRequest.Title = CBResource.SharingJobTitle;
            shareRequest.Subject = string.Format(CBResource.SharingJobSubject, m_Job.CompanyName);
            shareRequest.Text = string.Format(CBResource.SharingJobMessage, m_Job.CompanyName, m_Job.Position, m_Job.SkillSetRequired);
            shareRequest.Uri = shortLink;

            await Share.RequestAsync(shareRequest);

            AppEvents.Instance.LogShareEvent("Job", m_Job.JobID.ToString());
        }

        private async void Apply_ClickedAsync(object sender, EventArgs e)
        {
            string optionSelected = "";
            string[] options = m_Job.ApplyOptions;

            // With exactly one option, that option is used without asking; zero or several options
            // show the action sheet. A cancelled sheet returns a value that none of the branches
            // below test for, so nothing happens.
            if (options.Count() != 1)
            {
                optionSelected = await DisplayActionSheet(CBResource.JobApplicationPromptTitle, 
                    CBResource.JobApplicationCancelText, null,options);
            }
            else
            {
                optionSelected = options[0];
            }

            if (optionSelected == CBResource.JobOptionEmail)
            {
                // This call is not awaited, so the email flow runs on its own and this handler
                // returns at once.
                HandleEmailApplicationAsync();
            }
            else if (optionSelected == CBResource.JobOptionOnlineForm)
            {
                VMWebPage VMwebpage = new VMWebPage();
                VMwebpage.WebPageURL = m_Job.ApplicationLink;
                // The application form opens in the in-app web page with ads enabled.
                VMwebpage.ShowAds = true;

                await Navigation.PushAsync(new WebPage(VMwebpage));
            }
            else if (optionSelected == CBResource.JobOptionCall)
            {
                var phoneDialer = CrossMessaging.Current.PhoneDialer;
                if (phoneDialer.CanMakePhoneCall)
                {
                    // Dials only when the device can place calls; otherwise the tap does nothing.
                    phoneDialer.MakePhoneCall(m_Job.PhoneNumber, null);
                }
            }
        }

        private void Save_Clicked(object sender, EventArgs e)
        {
            // Toggles the saved state, so the toast, the store change and the icon all depend on
            // whether the job is saved right now.
            if (ResultManager.IsJobSaved(m_Job.JobID))
            {
                PlatformD.Instance.ShowTostMessage(CBResource.ToastJobRemoved);

                ResultManager.DeleteFavoriteJobAt(m_Job.JobID);
                SaveJobImage.Source = "StarBorder.xml";
            }
            else
            {
                PlatformD.Instance.ShowTostMessage(CBResource.ToastJobSaved);

                SaveJobImage.Source = "Star.xml";
                ResultManager.AddFavoriteJob(m_Job);
            }
            // Sent on both paths with this page as sender, so subscribers to STT hear of every
            // change to the saved jobs.
            MessagingCenter.Send(this, "STT");
        }
    }
}
