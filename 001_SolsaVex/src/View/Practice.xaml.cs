using System;
using SolsaVex.AppLogic;
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Practice : ContentPage
    {
        Model.QBContext m_ViewModel = null;
        int m_iAttemptCounter = 0;
        ResultRecord m_ResultRecord = null;
        //***************************************************************************
        //  constuctor
        //***************************************************************************
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="Context"></param>
        public Practice(Model.QBContext Context)
        {
            InitializeComponent();

            m_ViewModel = Context;
            this.BindingContext = m_ViewModel;

            // The first question is loaded here; later ones come only from Next.
            m_ViewModel.UpdateQuestion();

            AppEvents.Instance.LogScreenviews("Practice");
        }   //  constructor

        //***********************************************************************
        //  Event handler for Verify_Click event
        //***********************************************************************
        /// <summary>
        /// event handler for Verify_Click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VerifyAnswer_Clicked(object sender, EventArgs e)
        {
            // Without a selected option, only a prompt is shown; the counter, score and Next
            // button stay as they were.
            if (m_ViewModel.IsCurrentQuestionAttempted == false)
            {
                m_ViewModel.ShowMessage(CBResource.SMSelectOption, false);
            }
            else
            {
                // This counter is reset only by Next, so verifying the same correct answer again
                // never scores twice.
                m_iAttemptCounter++;
                if (m_ViewModel.IsAnswerCorrect == true)
                {
                    if (1 == m_iAttemptCounter)
                    {
                        // increase counter only if it is first attempt and btn next is not enabled first time
                        m_ViewModel.NotifyCorrectAttempt(!btnNext.IsEnabled);
                    }

                    m_ViewModel.ShowMessage(CBResource.SMAnswerCorrect, false);
                }
                else
                {
                    // A wrong answer undoes its increment, so the counter counts correct verifies
                    // only, and the first correct one still scores even after wrong tries.
                    m_iAttemptCounter--;
                    m_ViewModel.ShowMessage(CBResource.SMAnswerNotCorrect, true);
                }

                LblScore.Text = m_ViewModel.GetScore(true);
                btnNext.IsEnabled = true;
            }
        }   //  VerifyAnswer_Clicked


        //***********************************************************************
        //  Event handler for Next_Clicked event
        //***********************************************************************
        /// <summary>
        /// event handler for Next_Clicked event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Next_Clicked(object sender, EventArgs e)
        {
            m_ViewModel.ShowMessage("", false);
            // Next stays disabled until the new question has been verified once.
            btnNext.IsEnabled = false;
            // Reset before loading the next question, so that question's first correct verify is
            // counted again.
            m_iAttemptCounter = 0;
            m_ViewModel.UpdateQuestion();
        }   //  Next_Clicked

        //***********************************************************************
        //  Event handler for Feedback_Clicked event
        //***********************************************************************
        /// <summary>
        /// event handler for Feedback_Clicked event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Feedback_Clicked(object sender, EventArgs e)
        {
            // For question 42 this gives the server URL followed by "/Home/Feedback/42".
            string sURL = PlatformD.Instance.GetServerURL()
                        + "/Home/Feedback/" + m_ViewModel.CurrentQuestionID.ToString();
            VMWebPage vmPage = new VMWebPage
            {
                WebPageURL = sURL,
                ShowAds = false
            };
            Navigation.PushAsync(new WebPage(vmPage));
        }   //  Feedback_Clicked

        protected override void OnDisappearing()
        {
            // The page also hides under the feedback page and when the app leaves the screen, so
            // the record saved at an earlier hide is replaced: one record per practice session.
            if (m_ResultRecord != null)
            {
                ResultManager.DeleteResult(m_ResultRecord);
            }
            string sResultLog = m_ViewModel.GetResultLog();
            m_ResultRecord = new ResultRecord() { ResultLog = sResultLog };
            ResultManager.AddResult(m_ResultRecord);
            base.OnDisappearing();
        }   //  OnDisappearing
    }//  class
}
