/*
 * Drives one exam session, either a scheduled Test fetched by its ID or a mock exam assembled from
 * random questions for a course. PrepairExamAsync must finish before any member that reads
 * m_ExamQuestions, since the list is null until then. GoNext and GoPrevious set CurrentIndex,
 * whose setter recomputes the previous, next, skip and finish flags and raises changes for every
 * Current* property. Option toggles write straight into the current Question and refresh the same
 * flags. When a Test has a nonzero QuestionTimeout, back and skip are disabled and each GoNext
 * resets RemainingTime.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using SolsaVex.Model;

namespace SolsaVex.ViewModel
{
    public class VMExam : INotifyPropertyChanged
    {
        /// <summary>
        /// Built from the Test's course fields or taken from the caller; supplies CourseName and,
        /// for mock exams, the course ID used to fetch questions.
        /// </summary>
        Course m_ExamCourse;
        /// <summary>
        /// Number of random questions requested; only read by CreateMockExam.
        /// </summary>
        int m_iMaxQuestions;

        public List<Question> m_ExamQuestions;
        /// <summary>
        /// Null for mock exams; every Test-dependent member checks this first.
        /// </summary>
        public Test m_Exam;
        TimeSpan m_RemainingTime;
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public TimeSpan ExitTime { get; set; } = TimeSpan.Zero;

        public DateTime DisappearTime { get; set; } = DateTime.Now;

        public int ExitCount { get; set; }
        public int ExitCount5_Plus { get; set; }

        public VMExam(Test Exam)
        {
            m_Exam = Exam;

            m_ExamCourse = new Course()
            {
                CourseID = m_Exam.CourseID,
                Name = m_Exam.CourseName
            };

            StartTime = DateTime.Now;

            // Each question starts with the full per-question timeout.
            m_RemainingTime = m_Exam.QuestionTimeout;

        }
        public VMExam(Course InputCourse, int iMaxQuestions)
        {
            m_Exam = null;
            m_ExamCourse = InputCourse;
            m_iMaxQuestions = iMaxQuestions;
            StartTime = DateTime.Now;
        }

        public bool IsExamSchedulable
        {
            get
            {
                if (m_Exam == null) return false;
                // Any type other than exactly "Normal", compared case-sensitively, counts as
                // schedulable; mock exams never do.
                return m_Exam.ExamType != "Normal";
            }
        }

        public int ExamID
        {
            get
            {
                // 0 for mock exams; PrepairExamAsync uses 0 to choose the mock path, so a Test
                // with TestID 0 takes that path too.
                if (m_Exam == null) return 0;
                return m_Exam.TestID;
            }
        }

        public string CourseName => m_ExamCourse.Name;

        public bool IsResultVisible
        {
            get
            {
                // Mock exams always show results.
                if (m_Exam == null) return true;
                return m_Exam.ShowResult;
            }
        }

        public async Task PrepairExamAsync()
        {
            // Example: a Test with TestID 12 loads its own questions; a mock exam has no Test, so
            // ExamID is 0 and random questions are fetched instead.
            if (ExamID != 0)
            {
                await LoadExamAsync();
            }
            else
            {
                await CreateMockExam();
            }
        }

        async Task LoadExamAsync()
        {
            m_ExamQuestions = await SolsaVex.AppLogic.WebManager.GetExamQuestionsAsync(ExamID);
            // Options are reordered within each question first, then the question order is
            // shuffled if the Test asks for it.
            if (m_Exam.RandomizeOptions)
            {
                foreach(var item in m_ExamQuestions)
                {
                    item.ChangeOption();
                }
            }

            if (m_Exam.RandomizeQuestions)
            {
                Shuffle();
            }
        }
        /// <summary>
        /// Fisher–Yates shuffle: walking n down from the last index, each position swaps with a
        /// random index from 0 to n. With 3 questions, index 2 swaps with one of 0 to 2, then index
        /// 1 with 0 or 1. Lists of 0 or 1 items stay unchanged.
        /// </summary>
        public void Shuffle()
        {
            var rng = new Random();
            int n = m_ExamQuestions.Count;
            while (n > 1)
            {
                n--;
                int k = rng.Next(n + 1);
                Question value = m_ExamQuestions[k];
                m_ExamQuestions[k] = m_ExamQuestions[n];
                m_ExamQuestions[n] = value;
            }
        }

        /// <summary>
        /// All requests are started before any is awaited, so they run concurrently, and awaiting
        /// them in list order keeps the questions in request order. A failed request throws out of
        /// this method after earlier results were added; a count of 0 gives an empty list.
        /// </summary>
        async Task CreateMockExam()
        {
            List<Task<Question>> Questions = new List<Task<Question>>();
            for (int i = 0; i < m_iMaxQuestions; i++)
            {
                Questions.Add(SolsaVex.AppLogic.WebManager.GetRandomQuestionAsync(m_ExamCourse.CourseID));
            }

            m_ExamQuestions = new List<Question>();

            foreach (Task<Question> item in Questions)
            {
                m_ExamQuestions.Add(await item);
            }
        }

        public int Score
        {
            get
            {
                // Number of questions whose IsAnswerCorrect is true.
                return m_ExamQuestions.Where(data => data.IsAnswerCorrect).Count();

            }
        }

        public bool IsQuestionsSkipped
        {
            get
            {
                // True when at least one question has IsAttempted false.
                return m_ExamQuestions.Where(data => !data.IsAttempted).Count() != 0;
            }
        }

        #region Property Changers
        #region Exam Display

        /// <summary>
        /// Last valid index, or -1 for an empty list.
        /// </summary>
        private int MaxIndex => m_ExamQuestions.Count - 1;

        int m_iCurrentIndex = 0;
        public int CurrentIndex
        {
            get
            {
                return m_iCurrentIndex;
            }
            set
            {
                if (m_iCurrentIndex != value)
                {
                    m_iCurrentIndex = value;
                    NotifyPropertyChanged("CurrentIndex");

                    // The flags are recomputed only when the index actually changes. Setting
                    // IsFinishable afterwards also sets IsNextPossible to its opposite, so moving
                    // to index 4 of 5 questions gives finish true and next false.
                    IsPreviousPossible = (0 != m_iCurrentIndex);
                    IsNextPossible = (MaxIndex != m_iCurrentIndex);
                    IsSkipPossible = (MaxIndex != m_iCurrentIndex);

                    IsFinishable = (m_iCurrentIndex == MaxIndex);

                    // The Current* getters have no backing fields, so their changes are announced
                    // here for the newly shown question.
                    NotifyPropertyChanged("CurrentQuestionText");
                    NotifyPropertyChanged("CurrentQuestionImage");
                    NotifyPropertyChanged("IsQuestionImageAvailable");

                    NotifyPropertyChanged("CurrentOptionA");
                    NotifyPropertyChanged("CurrentOptionB");
                    NotifyPropertyChanged("CurrentOptionC");
                    NotifyPropertyChanged("CurrentOptionD");

                    NotifyPropertyChanged("CurrentOptionIsToggledA");
                    NotifyPropertyChanged("CurrentOptionIsToggledB");
                    NotifyPropertyChanged("CurrentOptionIsToggledC");
                    NotifyPropertyChanged("CurrentOptionIsToggledD");
                    NotifyPropertyChanged("IsPreviousPossible");
                    NotifyPropertyChanged("IsNextPossible");
                    NotifyPropertyChanged("IsSkipPossible");
                }
            }
        }

        bool m_bNextPossible = true;
        public bool IsNextPossible
        {
            // Reads false while the current question is unattempted, whatever the stored flag
            // says.
            get => m_bNextPossible && IsCurrentQuestionAttempted;
            set
            {
                if (m_bNextPossible != value)
                {
                    m_bNextPossible = value;
                    NotifyPropertyChanged("IsNextPossible");
                }
            }
        }

        public bool IsCurrentQuestionAttempted
        {
            get
            {
                if (m_ExamQuestions.Count == 0)
                    return false;

                // Indexes by CurrentIndex, which must lie within the list.
                return m_ExamQuestions[CurrentIndex].IsAttempted;
            }
        }

        bool m_bSkipPossible = true;
        public bool IsSkipPossible
        {
            // Reads true only without a timeout, when the stored flag allows it and the current
            // question is still unattempted.
            get => !(IsTimeoutApplicable) && m_bSkipPossible && !IsCurrentQuestionAttempted;
            set
            {
                if (m_bSkipPossible != value)
                {
                    m_bSkipPossible = value;
                    NotifyPropertyChanged("IsSkipPossible");
                }
            }
        }

        bool m_bPreviousPossible;
        public bool IsPreviousPossible
        {
            // Going back reads false whenever a per-question timeout applies.
            get => !(IsTimeoutApplicable) && m_bPreviousPossible;
            set
            {
                if (m_bPreviousPossible != value)
                {
                    m_bPreviousPossible = value;
                    NotifyPropertyChanged("IsPreviousPossible");
                }
            }
        }

        bool m_bIsFinishable;

        public bool IsFinishable
        {
            get { return m_bIsFinishable; }
            set
            {
                if (m_bIsFinishable != value)
                {
                    m_bIsFinishable = value;
                    NotifyPropertyChanged("IsFinishable");

                    // Keeps the stored next and finish flags opposite; the explicit notification
                    // after it is raised even when the IsNextPossible setter already raised one.
                    IsNextPossible = !m_bIsFinishable;
                    NotifyPropertyChanged("IsNextPossible");
                }
            }
        }

        #endregion
        public string CurrentQuestionText
        {
            get
            {
                if (m_ExamQuestions.Count == 0)
                    return "";
                return m_ExamQuestions[CurrentIndex].QuestionText;
            }
        }

        public Xamarin.Forms.ImageSource CurrentQuestionImage
        {
            get
            {
                // With no questions an empty string is returned, which Xamarin.Forms converts to
                // an ImageSource implicitly.
                if (m_ExamQuestions.Count == 0)
                    return "";
                return m_ExamQuestions[CurrentIndex].QuestionImage1;
            }
        }

        public bool IsQuestionImageAvailable
        {
            get 
            {
                if (m_ExamQuestions.Count == 0)
                    return false;
                if (m_ExamQuestions[CurrentIndex].QuestionImage != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        #region Exam Options
        public string CurrentOptionA
        {
            get
            {
                if (m_ExamQuestions.Count == 0)
                    return "";
                return m_ExamQuestions[CurrentIndex].OptionA;
            }
        }

        public string CurrentOptionB
        {
            get
            {
                if (m_ExamQuestions.Count == 0)
                    return "";
                return m_ExamQuestions[CurrentIndex].OptionB;
            }
        }

        public string CurrentOptionC
        {
            get
            {
                if (m_ExamQuestions.Count == 0)
                    return "";
                return m_ExamQuestions[CurrentIndex].OptionC;
            }
        }

        public string CurrentOptionD
        {
            get
            {
                if (m_ExamQuestions.Count == 0)
                    return "";
                return m_ExamQuestions[CurrentIndex].OptionD;
            }
        }

        #endregion
        #region ToggleOptions

        public bool CurrentOptionIsToggledA
        {
            get
            {
                if (m_ExamQuestions.Count == 0)
                    return false;
                return m_ExamQuestions[CurrentIndex].IsTogleA;
            }
            set
            {
                // Writes into the current Question itself, so the choice is kept when the user
                // navigates away and back.
                if (m_ExamQuestions[CurrentIndex].IsTogleA != value)
                {
                    m_ExamQuestions[CurrentIndex].IsTogleA = value;
                    NotifyPropertyChanged("CurrentOptionIsToggledA");
                    
                    // Next and Skip depend on IsCurrentQuestionAttempted, so they are re-announced
                    // after the answer changes.
                    NotifyPropertyChanged("IsNextPossible");
                    NotifyPropertyChanged("IsSkipPossible");

                    // Finish opens on the last question or once no question anywhere is
                    // unattempted; for example, answering skipped question 2 of 5 while on it,
                    // with all others attempted, enables finishing there.
                    IsFinishable = ((CurrentIndex == MaxIndex) || !IsQuestionsSkipped);
                    NotifyPropertyChanged("IsFinishable");
                }
            }
        }

        public bool CurrentOptionIsToggledB
        {
            get
            {
                if (m_ExamQuestions.Count == 0)
                    return false;
                return m_ExamQuestions[CurrentIndex].IsTogleB;
            }
            set
            {
                // Same update sequence as CurrentOptionIsToggledA, for option B.
                if (m_ExamQuestions[CurrentIndex].IsTogleB != value)
                {
                    m_ExamQuestions[CurrentIndex].IsTogleB = value;
                    NotifyPropertyChanged("CurrentOptionIsToggledB");
                    
                    NotifyPropertyChanged("IsNextPossible");
                    NotifyPropertyChanged("IsSkipPossible");

                    IsFinishable = ((CurrentIndex == MaxIndex) || !IsQuestionsSkipped);
                    NotifyPropertyChanged("IsFinishable");
                }
            }
        }

        public bool CurrentOptionIsToggledC
        {
            get
            {
                if (m_ExamQuestions.Count == 0)
                    return false;
                return m_ExamQuestions[CurrentIndex].IsTogleC;
            }
            set
            {
                // Same update sequence as CurrentOptionIsToggledA, for option C.
                if (m_ExamQuestions[CurrentIndex].IsTogleC != value)
                {
                    m_ExamQuestions[CurrentIndex].IsTogleC = value;
                    NotifyPropertyChanged("CurrentOptionIsToggledC");
                    
                    NotifyPropertyChanged("IsNextPossible");
                    NotifyPropertyChanged("IsSkipPossible");

                    IsFinishable = ((CurrentIndex == MaxIndex) || !IsQuestionsSkipped);
                    NotifyPropertyChanged("IsFinishable");
                }
            }
        }

        public bool CurrentOptionIsToggledD
        {
            get
            {
                if (m_ExamQuestions.Count == 0)
                    return false;
                return m_ExamQuestions[CurrentIndex].IsTogleD;
            }
            set
            {
                // Same update sequence as CurrentOptionIsToggledA, for option D.
                if (m_ExamQuestions[CurrentIndex].IsTogleD != value)
                {
                    m_ExamQuestions[CurrentIndex].IsTogleD = value;
                    NotifyPropertyChanged("CurrentOptionIsToggledD");
                    
                    NotifyPropertyChanged("IsNextPossible");
                    NotifyPropertyChanged("IsSkipPossible");

                    IsFinishable = ((CurrentIndex == MaxIndex) || !IsQuestionsSkipped);
                    NotifyPropertyChanged("IsFinishable");
                }
            }
        }

        #endregion

        public TimeSpan RemainingTime
        {
            get
            {
                return m_RemainingTime;
            }

            set
            {
                if (m_RemainingTime != value)
                {
                    m_RemainingTime = value;
                    NotifyPropertyChanged("RemainingTime");
                    NotifyPropertyChanged("ShowRemainingTime");
                }
            }
        }

        /// <summary>
        /// Minutes and seconds only: 90 seconds shows 01:30, and the hour part of a longer span is
        /// not displayed.
        /// </summary>
        public string ShowRemainingTime => RemainingTime.ToString(@"mm\:ss");

        /// <summary>
        /// True only for a Test with a nonzero QuestionTimeout; mock exams never time out here.
        /// </summary>
        public bool IsTimeoutApplicable => (m_Exam != null && m_Exam.QuestionTimeout != TimeSpan.Zero);

        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (name != "")
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public void GoPrevious()
        {
            // Does nothing on the first question.
            if (CurrentIndex > 0)
            {
                CurrentIndex--;
            }
        }

        public void GoNext()
        {
            // Searches forward for the next unattempted question but stops before the last index,
            // so i ends at the first unattempted index found or at MaxIndex.
            int i = 0;
            for (i = CurrentIndex + 1; i < MaxIndex; i++)
            {
                if (!(m_ExamQuestions[i].IsAttempted))
                    break;
            }

            // Example with 5 questions on index 1: if question 2 is done and 3 is not, it jumps to
            // 3; if 2 and 3 are done, it goes to 4 when 4 is unattempted, otherwise it just steps
            // to 2.
            if (!m_ExamQuestions[i].IsAttempted)
            {
                CurrentIndex = i;
            }
            else if (CurrentIndex < MaxIndex)
            {
                CurrentIndex++;
            }

            // Each forward move restarts the per-question countdown; GoPrevious leaves
            // RemainingTime unchanged.
            if (IsTimeoutApplicable)
            {
                RemainingTime = m_Exam.QuestionTimeout;
            }
        }
    }
}
