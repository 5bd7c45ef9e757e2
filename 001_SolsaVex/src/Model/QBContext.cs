/*
 * Keeps the state of a practice session that serves random multiple-choice questions from a
 * course, or from one topic of it, and reports changes to bound views. The constructor starts the
 * first request. Each UpdateQuestion call then awaits that request through GetQuestionAsync, which
 * starts the next one, so a fetch normally runs ahead of what is on screen. When a question
 * arrives, UpdateQuestion either hides the question area with a message or raises change
 * notifications for the text, image and option properties, which all read through
 * m_CurrentQuestion. Session counters feed GetScore and GetResultLog.
 */
using System;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using Xamarin.Forms;
using SolsaVex.AppLogic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Color = System.Drawing.Color;

namespace SolsaVex.Model
{
    public class QBContext : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts as a new Question, so the getters that read it with no null check have an object
        /// before the first fetch arrives.
        /// </summary>
        Question m_CurrentQuestion = new Question();
        /// <summary>
        /// Public field behind UserPromt; assigning it directly sends no change notification.
        /// </summary>
        public String m_UserPromt = "";
        public Color m_UserPromtColor;
        private Course m_QBCourse;
        private CourseTopic m_QBCourseTopic;
        /// <summary>
        /// The request started by the latest GetRandomQuestion call, or null if starting it threw.
        /// </summary>
        private Task<Question> m_NextQuestionTask;
        /// <summary>
        /// Counts fetched questions with a nonzero ID and is the denominator of both score strings.
        /// </summary>
        private int m_iQuestionsShown;
        private int m_iAnsweredCorrect;
        /// <summary>
        /// Counts correct answers that were not first attempts.
        /// </summary>
        private int m_iLearnedNew;
        private DateTime m_StartTime;
        private bool m_bIsQuestionAvailable = false;

        /// <summary>
        /// A null topic draws questions from the whole course; m_CurrentQuestion stays empty until
        /// UpdateQuestion runs.
        /// </summary>
        public QBContext(Course QBCourse, CourseTopic QBCourseTopic = null)
        {
            m_QBCourse = QBCourse;
            m_QBCourseTopic = QBCourseTopic;
            GetRandomQuestion();
            m_StartTime = DateTime.Now;
        }

        /// <summary>
        /// Callers cannot await this async void method, so failures from GetQuestionAsync are
        /// caught inside it and shown as a message.
        /// </summary>
        public async void UpdateQuestion()
        {
            // Set before the await so the prompt is visible while the request runs.
            ShowMessage(CBResource.QuestionText);
            try
            {
                m_CurrentQuestion = await GetQuestionAsync();
            }
            catch (Exception)
            {
                // A failed request leaves no question to show, as when the device is offline.
                IsQuestionAvailable = false;
                ShowMessage(CBResource.SMIernatenotavailable);
                return;
            }
            // Connectivity is checked after the await, so an offline result still replaces
            // m_CurrentQuestion; the question area is hidden whenever no question is shown.
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                IsQuestionAvailable = false;
                ShowMessage(CBResource.SMIernatenotavailable);
            }
            else if (m_CurrentQuestion.MCQuestionID == 0)
            {
                IsQuestionAvailable = false;
                ShowMessage(CBResource.SMMCQStayTuned);
            }
            else
            {
                // Runs before the notifications below, so bound views read the question as it is
                // after this call.
                m_CurrentQuestion.ChangeOption();
                IsQuestionAvailable = true;
                ShowMessage("");
                // These properties change only because m_CurrentQuestion was replaced, so their
                // names are raised here by hand; a property renamed without updating its string
                // here would stop refreshing.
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
            }
        }

        /// <summary>
        /// Controls whether the question area is shown, and notifies only on an actual change.
        /// </summary>
        public bool IsQuestionAvailable
        {
            get
            {
                return m_bIsQuestionAvailable;
            }
            set
            {
                if(m_bIsQuestionAvailable != value)
                {
                    m_bIsQuestionAvailable = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public String CurrentQuestionText
        {
            get
            {
                return m_CurrentQuestion.QuestionText;
            }
        }

        public ImageSource CurrentQuestionImage
        {
            get
            {
                if(m_CurrentQuestion!=null)
                {
                    return m_CurrentQuestion.QuestionImage1;
                }
                // The empty string is passed back through ImageSource's implicit conversion from
                // string.
                return "";
            }
        }

        /// <summary>
        /// Tests QuestionImage, while CurrentQuestionImage returns QuestionImage1.
        /// </summary>
        public bool IsQuestionImageAvailable
        {
            get
            {
                if(m_CurrentQuestion.QuestionImage != null)
                {
                    return true;
                }
                return false;
            }
        }

        public String CurrentOptionA
        {
            get
            {
                return m_CurrentQuestion.OptionA;
            }
        }

        public String CurrentOptionB
        {
            get
            {
                return m_CurrentQuestion.OptionB;
            }
        }

        public String CurrentOptionC
        {
            get
            {
                return m_CurrentQuestion.OptionC;
            }
        }

        public String CurrentOptionD
        {
            get
            {
                return m_CurrentQuestion.OptionD;
            }
        }

        /// <summary>
        /// The toggles are stored on the current Question object, so a selection belongs to that
        /// question and goes away when a new one is loaded.
        /// </summary>
        public Boolean CurrentOptionIsToggledA
        {
            get {
                return m_CurrentQuestion.IsTogleA;
            }
            set {
                if (m_CurrentQuestion.IsTogleA != value)
                {
                    m_CurrentQuestion.IsTogleA = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public Boolean CurrentOptionIsToggledB
        {
            get {
                return m_CurrentQuestion.IsTogleB;
            }

            set {
                if (m_CurrentQuestion.IsTogleB != value)
                {
                    m_CurrentQuestion.IsTogleB = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public Boolean CurrentOptionIsToggledC
        {
            get {
                return m_CurrentQuestion.IsTogleC;
            }

            set {
                if (m_CurrentQuestion.IsTogleC != value)
                {
                    m_CurrentQuestion.IsTogleC = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public Boolean CurrentOptionIsToggledD
        {
            get {
                return m_CurrentQuestion.IsTogleD;
            }

            set {
                if (m_CurrentQuestion.IsTogleD != value)
                {
                    m_CurrentQuestion.IsTogleD = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public Boolean IsCurrentQuestionAttempted
        {
            get {
                return m_CurrentQuestion.IsAttempted;
            }
        }

        public Boolean IsAnswerCorrect
        {
            get
            {
                return m_CurrentQuestion.IsAnswerCorrect;
            }
        }

        public int CurrentQuestionID
        {
            get
            {
                return m_CurrentQuestion.MCQuestionID;
            }
        }

        /// <summary>
        /// Only black or red is used; the text and the colour notify separately and only when they
        /// change.
        /// </summary>
        public void ShowMessage(String Message, bool bIsError=false)
        {
            UserPromt = Message;
            if (bIsError)
            {
                UserPromtColor = Color.Red;
            }
            else
            {
                UserPromtColor = Color.Black;
            }
        }

        public String UserPromt
        {
            get
            {
                return m_UserPromt;
            }
            set
            {
                if (m_UserPromt != value)
                {
                    m_UserPromt = value;
                    NotifyPropertyChanged("UserPromt");
                }
            }
        }

        public Color UserPromtColor
        {
            get
            {
                return m_UserPromtColor;
            }
            set
            {
                if (m_UserPromtColor != value)
                {
                    m_UserPromtColor = value;
                    NotifyPropertyChanged("UserPromtColor");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, and a call with an empty name
        /// sends nothing.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] String name = "")
        {
            if (name != "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Starts the request without awaiting it, using the topic request when a topic was given
        /// and the course request otherwise. Only an exception thrown while starting is caught
        /// here; a failure inside the task surfaces later at the await.
        /// </summary>
        void GetRandomQuestion()
        {
            try
            {
                if (m_QBCourseTopic != null)
                {
                    m_NextQuestionTask = WebManager.GetRandomTopicQuestionAsync(m_QBCourseTopic.CourseTopicID, m_QBCourseTopic.CourseID);
                }
                else
                {
                    m_NextQuestionTask = WebManager.GetRandomQuestionAsync(m_QBCourse.CourseID);
                }
            }
            catch (Exception)
            {
                m_NextQuestionTask = null;
            }
        }

        /// <summary>
        /// The pending task is taken before GetRandomQuestion overwrites it, so each call returns
        /// the question requested by the previous call. The count rises only when a task existed,
        /// its await did not throw and the result is a question to show (ID not 0).
        /// </summary>
        public async Task<Question> GetQuestionAsync()
        {
            // Returned as is when no request was pending.
            Question NextQuestion = new Question();
            Task<Question> QuestionTask = m_NextQuestionTask;
            GetRandomQuestion();
            if(QuestionTask != null)
            {
                // A failure here propagates to the catch in UpdateQuestion, although the next
                // request has already been started at this point.
                NextQuestion = await QuestionTask;
                if (NextQuestion.MCQuestionID != 0)
                {
                    m_iQuestionsShown++;
                }
            }
            return NextQuestion;
        }

        /// <summary>
        /// Does not change the shown count. Example: 3 questions shown, 2 right on the first try
        /// and 1 right after a retry gives 2 correct and 1 newly learned.
        /// </summary>
        public void NotifyCorrectAttempt(bool bIsFirstAttempt)
        {
            if(bIsFirstAttempt)
            {
                m_iAnsweredCorrect++;
            }
            else
            {
                m_iLearnedNew++;
            }
        }

        public string GetScore (bool bIncludeNewlyLearned= true)
        {
            // With the example above this gives "Score(2 / 3), Newly Learned(1)".
            String Score = $"Score({m_iAnsweredCorrect} / {m_iQuestionsShown})";
            if(bIncludeNewlyLearned)
            {
                Score += $", Newly Learned({m_iLearnedNew})";
            }

            return Score;
        }

        public string GetResultLog()
        {
            // The end time is read when this is called, and the subject is always the course name,
            // even when a topic was chosen.
            return $"Practice Score: {m_iAnsweredCorrect} / {m_iQuestionsShown}\nSubject: {m_QBCourse.Name}\nStart Time: {m_StartTime.ToString()}\nEnd Time: {DateTime.Now.ToString()}";
        }
    }
}
