/*
 * Exam start page bound to a VMExamStart view model. It asks the view model to load the exam each
 * time it appears. The Start button opens an Exam page built from the view model's ExamViewModel,
 * and first checks the password when one is required. The share handler builds a link for the test
 * ID and opens the platform share sheet.
 */
using SolsaVex.AppLogic;
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;
using Plugin.Connectivity;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.MCQAndExam
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExamStart : ContentPage
	{
        VMExamStart m_ViewModel = null;
        public ExamStart(VMExamStart ViewModel)
        {
            InitializeComponent();

            m_ViewModel = ViewModel;
            BindingContext = m_ViewModel;
            AppEvents.Instance.LogScreenviews("ExamStart");
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // This runs on every appearance, including the return from the Exam page, so the exam
            // is loaded again each time.
            m_ViewModel.LoadExam();
        }

        void Start_Clicked(object sender, EventArgs e)
        {
            // A wrong password only shows an alert and keeps the user on this page. Without a
            // password requirement the exam opens straight away.
            if (m_ViewModel.IsPasswordNeeded)
            {
                if (!m_ViewModel.IsPasswordMatching())
                {
                    DisplayAlert(CBResource.IncorrectPasswordTitle, CBResource.IncorrectPasswordMassage, CBResource.TextOK);
                }
                else
                {
                    // The exam page takes this page's title. PushAsync is not awaited, so the
                    // handler returns before navigation finishes.
                    Navigation.PushAsync(new Exam(m_ViewModel.ExamViewModel)
                    {
                        Title = this.Title
                    });
                }
            }
            else
            {
                Navigation.PushAsync(new Exam(m_ViewModel.ExamViewModel)
                {
                    Title = this.Title
                });
            }
        }

        /// <summary>
        /// This handler is async void because it is an event handler. If building the link or
        /// sharing throws, the share event is never logged.
        /// </summary>
        async void OnShareExamClickedAsync(object sender, EventArgs e)
        {
            var shareLink = await DynamicLinkManager.ShareExam(m_ViewModel.TestID);
            
            await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareTextRequest
            {
                Title = CBResource.SharingExamTitle,
                Subject = string.Format(CBResource.SharingExamSubject, m_ViewModel.TestID),
                Text = string.Format(CBResource.SharingExamMessage, m_ViewModel.TestTitle),
                Uri = shareLink
            });

            AppEvents.Instance.LogShareEvent("Exam", m_ViewModel.TestID.ToString());
        }
    }
}
