/*
 * Runs a timed exam screen over a VMExam context. A one-second timer counts down the per-question
 * time and watches the scheduled end, while the buttons move between questions or finish.
 * Finishing goes through UpdateExamResult, which builds a score summary, stores a log record,
 * posts the result with an audit of how often the user left the page, and opens the result page.
 * The m_bFinished flag is shared by the timer and the Finish button, so the result is produced
 * only once.
 */
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.QuavoVo;
using SolsaVex.Services.Authontication;
using SolsaVex.View.MCQAndExam;
using SolsaVex.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Exam : ContentPage
    {
        VMExam m_Context;
        /// <summary>
        /// Set once the result is produced; it also stops the timer on its next tick.
        /// </summary>
        bool m_bFinished;

        public Exam(VMExam Context)
        {
            InitializeComponent();
            m_Context = Context;
            BindingContext = m_Context;

            // Captured by the timer lambda so the five-minute warning is shown once rather than
            // every second.
            bool bFinishingFast = false;
            // Runs once per second on the UI thread. Returning true keeps it running; it stops
            // once the exam is finished or at the schedule deadline.
            Device.StartTimer(TimeSpan.FromSeconds(1), () =>
            {
                if (m_bFinished)
                    return false;
                if (m_Context.IsTimeoutApplicable)
                {
                    m_Context.RemainingTime = m_Context.RemainingTime.Subtract(TimeSpan.FromSeconds(1));
                    // Acts only when the countdown lands exactly on zero: it finishes the exam if
                    // IsFinishable, otherwise it moves on to the next question.
                    if (m_Context.RemainingTime.TotalSeconds == 0)
                    {
                        if (m_Context.IsFinishable)
                        {
                            UpdateExamResult();
                        }
                        else
                        {
                            m_Context.GoNext();
                        }
                    }
                }
                if (m_Context.IsExamSchedulable)
                {
                    // For an exam ending at 10:30, the warning is shown at the first tick from
                    // 10:25 onward.
                    DateTime endTime = Context.m_Exam.EndDateTime.AddMinutes(-5);
                    if (DateTime.Now >= endTime && !bFinishingFast)
                    {
                        PlatformD.Instance.ShowTostMessage("Harry up! Last 5 minutes remaining.");
                        bFinishingFast = true;
                    } 
                    // Once the scheduled end is reached, the exam is submitted and the timer is
                    // stopped by returning false.
                    if (DateTime.Now >= Context.m_Exam.EndDateTime)
                    {
                        UpdateExamResult();
                        return false;
                    }
                }
                return true;
            });
            AppEvents.Instance.LogScreenviews("Exam");
        }
        private void Previous_clickes(object sender, EventArgs e)
        {
            m_Context.GoPrevious();
        }
        private void Next_clickes(object sender, EventArgs e)
        {
            m_Context.GoNext();
        }
        private void Skip_Clicked(object sender, EventArgs e)
        {
            m_Context.GoNext();
        }
        private async void Finish_ClickedAsync(object sender, EventArgs e)
        {
            // In timed mode, Finish submits at once without asking about skipped questions.
            if (m_Context.IsTimeoutApplicable)
            {
                UpdateExamResult();
                return;
            }
            if (m_Context.IsQuestionsSkipped)
            {
                // Choosing Cancel or dismissing the sheet returns neither "Yes" nor "No", so the
                // user stays on the exam.
                var action = await DisplayActionSheet("Do you want to solve skipped questions?", "Cancel", null, new String[] { "Yes", "No" });
                if (action == "Yes")
                {
                    // Goes back to the first question and calls GoNext if that question was
                    // already attempted.
                    m_Context.CurrentIndex = 0;
                    if (m_Context.IsCurrentQuestionAttempted)
                    {
                        m_Context.GoNext();
                    }
                }
                else if (action == "No")
                {
                    UpdateExamResult();
                }

            }
            else { UpdateExamResult(); }
        }
        private async void UpdateExamResult()
        {
            // Both the timer and the Finish button call here, so this guard keeps the result from
            // being logged, posted or shown twice.
            if (m_bFinished)
                return;
            m_bFinished = true;
            m_Context.EndTime = DateTime.Now;
            string logCopyText = String.Format("Exam Score: {0} / {1}\nSubject: {2}\nStart Time: {3}\nEnd Time: {4}", m_Context.Score, m_Context.m_ExamQuestions.Count(), m_Context.CourseName, m_Context.StartTime.ToString(), m_Context.EndTime.ToString());
            ResultManager.AddResult(new ResultRecord() { ResultLog = logCopyText });
            // Integer division truncates: a score of 7 out of 12 gives 700 / 12 = 58.
            Int32 Accuracy = m_Context.Score * 100 / m_Context.m_ExamQuestions.Count;
            // This query is evaluated lazily, so each Count() below runs it again over the
            // questions.
            IEnumerable<Question> AttemptedQuestions = m_Context.m_ExamQuestions.Where(data => data.IsAttempted);
            Color colour = Color.FromHex("#f98686");
            String Result = "Fail";
            String Message = "Nice try, Try again for better result";
            // The pass mark is 40 percent: 5 of 12 gives 41 (pass), and 4 of 12 gives 33 (fail).
            if (Accuracy >= 40)
            {
                colour = Color.LawnGreen;
                Result = "Pass";
                Message = "Keep it up ,Good work!";
            }

            VMExamResult result = new VMExamResult()
            {
                UserPromtColor = colour,
                Result = Result,
                Correct = string.Format(" {0}/{1}", m_Context.Score, m_Context.m_ExamQuestions.Count),
                Message = Message,
                Attempted = string.Format(" {0}/{1}", AttemptedQuestions.Count(), m_Context.m_ExamQuestions.Count),
                Wrong = string.Format(" {0}/{1}", AttemptedQuestions.Count() - m_Context.Score, m_Context.m_ExamQuestions.Count),
                Accuracy = string.Format(" {0}%", Accuracy),
                ExamName = m_Context.CourseName,
                ResultQuetionList = m_Context.m_ExamQuestions,
                ShowResult = m_Context.IsResultVisible,
            };

            // Create Audit schema for posing data to the server
            String strViolations = String.Empty;
            // ExitCount counts page disappearances recorded by OnDisappearing, so zero means the
            // user never left the page.
            if (m_Context.ExitCount == 0)
            {
                strViolations = "All Good";
            }
            else
            {
                strViolations = String.Format("Total Exit Count: {0} | More than five Seconds Exit Count: {1} | Total Exit Time: {2}", m_Context.ExitCount, m_Context.ExitCount5_Plus, m_Context.ExitTime);
            }
            // Sends the marks, the pass/fail text and the audit string, keyed by exam ID and the
            // signed-in user's identifier.
            WebManager.PostTestResult(new TestResult()
            {
                TestID = m_Context.ExamID,
                StudentID = B2CAuthService.CurrentUser.UserIdentifier,
                Marks = m_Context.Score,
                Result = Result,
                Audit = strViolations
            });
            await Navigation.PushAsync(new ExamResultPage(result) { Title = "Exam Result" });
        }
        /// <summary>
        /// Returning true consumes the hardware back button, so the exam cannot be left this way.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            //Do not allow to move back on timer
            return true;
        }

        protected override void OnAppearing()
        {
            if (m_Context.ExitCount > 0)
            {
                // A nonzero ExitCount means OnDisappearing has stored a DisappearTime. Whole
                // seconds are added, so an absence of 7.8 s adds 7 s to ExitTime and counts as an
                // exit of five seconds or more.
                TimeSpan diff = DateTime.Now - m_Context.DisappearTime;
                m_Context.ExitTime = m_Context.ExitTime.Add(TimeSpan.FromSeconds((int)diff.TotalSeconds));
                if (diff.TotalSeconds >= 5)
                {
                    m_Context.ExitCount5_Plus++;
                }
            }

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            // Every disappearance counts as an exit, and the time is recorded so OnAppearing can
            // measure how long the user was away.
            m_Context.ExitCount += 1;
            m_Context.DisappearTime = DateTime.Now;
            base.OnDisappearing();
        }
    }
}
