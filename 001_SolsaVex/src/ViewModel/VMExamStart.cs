using System;
using System.ComponentModel;
using Plugin.Connectivity;
using SolsaVex.Model;

namespace SolsaVex.ViewModel
{
    /// <summary>
    /// The start page of an exam: a loaded test or a mock exam. It shows the exam's details,
    /// prepares the questions once and decides whether Start is offered now.
    /// </summary>
    public class VMExamStart : INotifyPropertyChanged
    {
        /// <summary>
        /// Null for a mock exam.
        /// </summary>
        Test m_Exam;
        int m_iQuestionCount;
        bool m_bIsExamLoading;
        bool m_bIsExamLoaded;
        bool m_bLoadFailed;
        string m_InputPassword = "";

        public VMExam ExamViewModel { get; private set; }

        public VMExamStart(Test Exam)
        {
            m_Exam = Exam;
            m_iQuestionCount = Exam.NumberOfQuestions;
            ExamViewModel = new VMExam(Exam);
        }

        public VMExamStart(Course InputCourse, int iQuestionCount)
        {
            m_Exam = null;
            m_iQuestionCount = iQuestionCount;
            ExamViewModel = new VMExam(InputCourse, iQuestionCount);
        }

        /// <summary>
        /// Runs on every appearance of the page. The time-dependent values are raised again each
        /// time; the questions are prepared only until one preparation has succeeded, so the exam
        /// already handed to the Exam page is never replaced.
        /// </summary>
        public async void LoadExam()
        {
            NotifyPropertyChanged("ExamTimeStatus");
            NotifyPropertyChanged("IsExamVisible");

            if (IsExamLoading || IsExamLoaded)
            {
                return;
            }

            IsExamLoading = true;
            m_bLoadFailed = false;
            try
            {
                await ExamViewModel.PrepairExamAsync();
                IsExamLoaded = ExamViewModel.m_ExamQuestions.Count > 0;
            }
            catch (Exception)
            {
            }
            m_bLoadFailed = !IsExamLoaded;
            IsExamLoading = false;
            NotifyPropertyChanged("ExamTimeStatus");
        }

        public bool IsPasswordNeeded => m_Exam != null && !string.IsNullOrEmpty(m_Exam.Password);

        public bool IsPasswordMatching()
        {
            return InputPassword == m_Exam.Password;
        }

        public int TestID => ExamViewModel.ExamID;

        public string TestTitle => m_Exam?.TestTitle;

        public string CourseName => ExamViewModel.CourseName;

        public int NumberOfQuestions => m_iQuestionCount;

        public DateTime ExamDate => m_Exam?.ExamDate ?? DateTime.Today;

        public DateTime ExamTime => m_Exam?.ExamTime ?? DateTime.Now;

        /// <summary>
        /// Empty for a mock exam, which has no time limit.
        /// </summary>
        public string Duration => m_Exam?.ExamDuration.ToString() ?? "";

        public string Instructions => m_Exam?.Instructions;

        public string InputPassword
        {
            get => m_InputPassword;
            set
            {
                if (m_InputPassword != value)
                {
                    m_InputPassword = value;
                    NotifyPropertyChanged("InputPassword");
                }
            }
        }

        /// <summary>
        /// Why Start is missing: questions that could not be loaded, or a scheduled exam outside
        /// its window (ExamDateTime up to EndDateTime). Empty otherwise.
        /// </summary>
        public string ExamTimeStatus
        {
            get
            {
                if (m_bLoadFailed)
                {
                    return CrossConnectivity.Current.IsConnected ? CBResource.SMMCQStayTuned : CBResource.SMInternateNotAvailable;
                }
                if (!ExamViewModel.IsExamSchedulable)
                {
                    return "";
                }
                if (DateTime.Now < m_Exam.ExamDateTime)
                {
                    return string.Format(CBResource.ExamStartsAt, m_Exam.ExamDateTime);
                }
                if (DateTime.Now >= m_Exam.EndDateTime)
                {
                    return CBResource.ExamIsOver;
                }
                return string.Format(CBResource.ExamEndsAt, m_Exam.EndDateTime);
            }
        }

        public bool IsExamLoading
        {
            get => m_bIsExamLoading;
            set
            {
                if (m_bIsExamLoading != value)
                {
                    m_bIsExamLoading = value;
                    NotifyPropertyChanged("IsExamLoading");
                }
            }
        }

        public bool IsExamLoaded
        {
            get => m_bIsExamLoaded;
            set
            {
                if (m_bIsExamLoaded != value)
                {
                    m_bIsExamLoaded = value;
                    NotifyPropertyChanged("IsExamLoaded");
                }
            }
        }

        /// <summary>
        /// A scheduled exam can be started only inside its window; any other exam at any time.
        /// </summary>
        public bool IsExamVisible
        {
            get
            {
                if (!ExamViewModel.IsExamSchedulable)
                {
                    return true;
                }
                return DateTime.Now >= m_Exam.ExamDateTime && DateTime.Now < m_Exam.EndDateTime;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (name != "")
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
