/*
 * Code-behind for a page that shows web content described by a VMWebPage view model, with a busy
 * indicator over it, buttons to close or to step to the next or previous item, and a share button.
 * Leaving or stepping away first checks CanMarkDone on the view model. If it passes,
 * HandleActivityDone stores a result record and, for articles and videos, a per-item record. The
 * indicator is shown whenever a load starts and hidden when the web control reports Navigated.
 * Sharing builds a link through DynamicLinkManager and hands it to the platform share sheet.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolsaVex.Model;
using SolsaVex.AppLogic;
using SolsaVex.ViewModel;
using SolsaVex.QuavoVo;

namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebPage : ContentPage
    {
        /// <summary>
        /// Set once in the constructor and also used as BindingContext, so the XAML bindings and
        /// these handlers work on the same view model instance.
        /// </summary>
        private VMWebPage m_ViewModel;
        public WebPage(VMWebPage ViewModel)
        {
            InitializeComponent();

            m_ViewModel = ViewModel;
            BindingContext = ViewModel;

            // Shown before the first page load. WebPageCtrl_Navigated hides it.
            ShowBusyIndicator();
            AppEvents.Instance.LogScreenviews("WebPage");
        }

        private void HandleActivityDone()
        {
            DisplayAlert(CBResource.ApplauseTitle, CBResource.ApplauseMessage, CBResource.TextOK);

            // The view model is marked done before its result log is read. The log is then stored
            // as a ResultRecord.
            m_ViewModel.MarkDone();

            string ResultLog = m_ViewModel.GetResultLog();
            ResultRecord resultRecord = new ResultRecord()
            {
                ResultLog = ResultLog
            };

            ResultManager.AddResult(resultRecord);

            // Only Article and Video items get a per-item record. Any other type stores just the
            // ResultRecord.
            if (m_ViewModel.CurrentItemType == ContentType.Article)
            {
                ArticalRecord articalRecord = new ArticalRecord()
                {
                    ArticalId = m_ViewModel.CurrentItemID
                };

                ResultManager.AddArtical(articalRecord);
            }
            else if (m_ViewModel.CurrentItemType == ContentType.Video)
            {
                VideoRecord videoRecord = new VideoRecord()
                {
                    VideoId = m_ViewModel.CurrentItemID
                };

                ResultManager.AddVideo(videoRecord);
            }

            if (m_ViewModel.ShowShare)
            {
                AppEvents.Instance.LogTutorialComplete();
            }
        }

        private void Close_Clicked(object sender, EventArgs e)
        {
            // Pops modally only when this page is the top of the modal stack. Otherwise it is
            // treated as pushed on a NavigationPage stack.
            if (Navigation.ModalStack.Count > 0 &&
                this == Navigation.ModalStack[Navigation.ModalStack.Count - 1])
            {
                Navigation.PopModalAsync();
            }
            else
            {
                //remove any video
                m_ViewModel.WebPageURL = "https://www.google.com";
                Navigation.PopAsync(); // it is being hosted in NavigationPage.
            }

            // The completion check runs after the pop has been requested, using view model state
            // that is still held in m_ViewModel.
            if (m_ViewModel.CanMarkDone())
            {
                HandleActivityDone();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back button, so the page is left only through
            // Close_Clicked, which performs the completion check.
            return true;
        }

        private void ShowBusyIndicator()
        {
            AiBusy.IsEnabled = true;
            AiBusy.IsRunning = true;
            AiBusy.IsVisible = true;
        }
        private void HideBusyIndicator()
        {
            AiBusy.IsEnabled = false;
            AiBusy.IsRunning = false;
            AiBusy.IsVisible = false;
        }

        private void WebPageCtrl_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // Runs on every completed navigation, including each load caused by Next or Previous,
            // so the tutorial-begin event can be logged more than once.
            if (m_ViewModel.ShowShare)
            {
                AppEvents.Instance.LogTutorialBegin();
            }
            HideBusyIndicator();
        }

        /// <summary>
        /// Exam results are checked first: an exam result has no content list, so its item type
        /// can't be read.
        /// </summary>
        private async void OnShareClickedAsync(object sender, EventArgs e)
        {
            // Nothing is shared unless ShowShare is set. An item whose type is neither Article nor
            // Video also shares nothing.
            if (m_ViewModel.ShowShare)
            {
                if (m_ViewModel.Context == ContextID.ExamResult)
                {
                    string url = await DynamicLinkManager.ShareExamResult(m_ViewModel.ExamResultID);

                    await Share.RequestAsync(new ShareTextRequest
                    {
                        Title = CBResource.SharingExamResultTitle,
                        Subject = CBResource.SharingExamResultTitle,
                        Text = CBResource.SharingExamResultMessage,
                        Uri = url
                    });

                    AppEvents.Instance.LogShareEvent("ExamResult", m_ViewModel.ExamResultID.ToString());
                }
                else if (m_ViewModel.CurrentItemType == ContentType.Article)
                {
                    string url = await DynamicLinkManager.ShareArticle(m_ViewModel.CurrentItemID);

                    await Share.RequestAsync(new ShareTextRequest
                    {
                        Title = CBResource.SharingArticleTitle,
                        Subject = string.Format(CBResource.SharingArticleSubject, m_ViewModel.CourseName, m_ViewModel.CurrentItemName),
                        Text = string.Format(CBResource.SharingArticleMessage, m_ViewModel.CourseName, m_ViewModel.CurrentItemName),
                        Uri = url
                    });

                    AppEvents.Instance.LogShareEvent("Article", m_ViewModel.CourseName + " : " + m_ViewModel.CurrentItemName);
                }
                else if (m_ViewModel.CurrentItemType == ContentType.Video)
                {
                    string url = await DynamicLinkManager.ShareVideo( m_ViewModel.CurrentItemID);

                    await Share.RequestAsync(new ShareTextRequest
                    {
                        Title = CBResource.SharingVideoTitle,
                        Subject = string.Format(CBResource.SharingVideoSubject, m_ViewModel.CourseName, m_ViewModel.CurrentItemName),
                        Text = string.Format(CBResource.SharingVideoMessage, m_ViewModel.CourseName, m_ViewModel.CurrentItemName),
                        Uri = url
                    });

                    AppEvents.Instance.LogShareEvent("Video", m_ViewModel.CourseName + " : " + m_ViewModel.CurrentItemName);
                }
            }
        }

        private void Next_Clicked(object sender, EventArgs e)
        {
            //if page should be marked done as user moves to next article,
            if (m_ViewModel.CanMarkDone())
            {
                HandleActivityDone();
            }
            // Shown before the view model changes item. It stays until the web control raises
            // Navigated for the new content.
            ShowBusyIndicator();
            m_ViewModel.GoNext();
        }

        private void Previous_Clicked(object sender, EventArgs e)
        {
            //if page should be marked done as user moves to next article,
            if (m_ViewModel.CanMarkDone())
            {
                HandleActivityDone();
            }
            ShowBusyIndicator();
            m_ViewModel.GoPrevious();
        }
    }
}
