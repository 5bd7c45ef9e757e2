/*
 * Shows one class task and lets the user submit a file for it. The constructor wraps the task in a
 * VMClassTaskDetail, binds the page to it and starts refreshing the submission record without
 * waiting for it. The upload handler runs a timed progress bar while it picks a file, posts it as
 * a multipart form with the task and user fields, and stores the returned submission in the view
 * model. The other handlers open the task URL in an in-app web page, or open the submission or
 * attachment URL through the launcher.
 */
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.QuavoVo;
using SolsaVex.Services.Authontication;
using SolsaVex.ViewModel;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SolsaVex.View.VirtualClassRoom
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassTaskDetail : ContentPage
    {
        MultipartFormDataContent SubmissionContent { get; set; }
        public VMClassTaskDetail VMModel { get; set; }
        public ClassTaskDetail(ClassTask classTask)
        {
            InitializeComponent();

            VMModel = new VMClassTaskDetail(classTask);

            BindingContext = VMModel;
            // The call is not awaited, so the constructor returns and the page can show before the
            // view model has refreshed.
            GetSubmissionRecordAsync();
            AppEvents.Instance.LogScreenviews("ClassTaskDetail");
        }

        async void GetSubmissionRecordAsync()
        {
            await VMModel.RefreshDataAsync();
        }

        private void OnWebUrlClick(object sender, EventArgs e)
        {

            VMWebPage vmWebPage = new VMWebPage();
            vmWebPage.WebPageURL = VMModel.URL;
            vmWebPage.ShowAds = false;
            vmWebPage.Context = ContextID.Unknown;
            Navigation.PushAsync(new WebPage(vmWebPage));
        }

        private async void UploadSubmissionButton_OnClickedAsync(object sender, EventArgs e)
        {
            try
            {
                var maxValue = 1f;
                var progressSteps = 10f;
                bool istimerRunning = true;
                var progress = 0.0f;
                Submission submission = null;

                // Runs every 2 seconds and adds 0.1 each tick, so the bar fills in about ten ticks
                // (roughly 20 seconds). The callback reads the captured submission, so it stops
                // and hides the bar once the post returns a result or progress reaches 1.
                Device.StartTimer(TimeSpan.FromSeconds(2), () =>
                {
                    if (submission != null || progress >= maxValue)
                    {
                        istimerRunning = false;
                        VMModel.ShowProgressBar = false;
                    }
                    else
                    {
                        progress += maxValue / progressSteps;
                        UploadProgressBar.ProgressTo(progress, 500, Easing.Linear);
                    }
                    return istimerRunning;
                });

                var file = await CrossFilePicker.Current.PickFile();

                if (file == null)
                {
                    return;
                }

                this.VMModel.ShowProgressBar = true;
                SubmissionContent = new MultipartFormDataContent();
                // The file is sent as a stream under the field name "File", with the picked file's
                // name.
                SubmissionContent.Add(new StreamContent(file.GetStream()), "File", file.FileName);
                var classTaskID = new StringContent(VMModel.ClassTaskID.ToString());
                var myUserID = new StringContent(B2CAuthService.CurrentUser.UserIdentifier);
                // A missing comment or URL, or no earlier submission at all, is sent as an empty
                // string.
                var comment = new StringContent(VMModel.Submission?.Comment == null ? "" : VMModel.Submission.Comment);
                var url = new StringContent(VMModel.Submission?.URL == null ? "" : VMModel.Submission.URL);
                // With no earlier submission the ID is sent as 0.
                var submissionID = new StringContent((VMModel.Submission?.SubmissionID ?? 0).ToString());
                SubmissionContent.Add(classTaskID, "classTaskID");
                SubmissionContent.Add(myUserID, "MemberID");
                SubmissionContent.Add(comment, "Comment");
                SubmissionContent.Add(url, "URL");
                SubmissionContent.Add(submissionID, "SubmissionID");

                submission = await WebManager.PostSubmissionAsync(SubmissionContent);

                // A null result leaves the view model's earlier submission in place.
                if (submission == null)
                {
                    return;
                }

                VMModel.Submission = submission;
                VMModel.UpdateSubmission();

            }
            catch
            {
                // Any exception, from the picker, the stream or the post, ends up here.
                await DisplayAlert(CBResource.DANoContactsAlert, CBResource.ServerNotReachable, CBResource.TextOK);
            }
            finally
            {
                // Disposing the form also disposes the picked file's stream in it.
                SubmissionContent?.Dispose();
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Does nothing until a submission has been loaded or uploaded.
            if (VMModel.Submission != null)
            { Launcher.OpenAsync(VMModel.Submission.URL); }
        }

        private void OnAttchmentTapped(object sender, SelectionChangedEventArgs e)
        {
            // Takes only the first selected item. An empty selection, or an item that is not an
            // Attachment, opens nothing.
            Model.Attachment attachment = e.CurrentSelection.FirstOrDefault() as Model.Attachment;
            if (attachment != null)
            {
                Launcher.OpenAsync(attachment.URL);
            }
        }
    }
}
