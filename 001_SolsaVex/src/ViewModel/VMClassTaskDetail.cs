/*
 * Presents one ClassTask given to the constructor, together with the current user's Submission for
 * it. Most read-only properties pass fields through from the task. The submission ones fall back
 * to defaults when Submission is null. RefreshDataAsync fetches the submission for the user, task
 * and classroom, then UpdateSubmission raises the events for the properties that depend on it and
 * sets the prompt. A failed fetch shows ServerNotReachable in red. The deadline properties read
 * DateTime.Now on each get, and nothing raises events for them, so they hold until the view reads
 * them again.
 */
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.Services.Authontication;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SolsaVex.ViewModel
{
    public class VMClassTaskDetail  : INotifyPropertyChanged
    {
        private bool m_isRefreshing = false;
        private bool m_ShowProgressBar = false;
        public bool m_SubmissionPresent = false;
        public Color m_UserPromtColor;
        /// <summary>
        /// Stored unchecked by the constructor. A null task makes almost every getter throw.
        /// </summary>
        public ClassTask m_ClassTask { get; set; }
        /// <summary>
        /// Starts as an empty Submission, not null, so before any fetch UpdateUserPromt takes its
        /// non-null branch. The fetch may replace it with null.
        /// </summary>
        public Submission Submission { get; set; } = new Submission();
        public string m_UserPromt = "";

       public int ClassTaskID
        {
            get => m_ClassTask.ClassTaskID;
        }
        public string Subject
        {
            get => m_ClassTask.Subject;
        }
        public DateTime Date
        {
            get => m_ClassTask.Date;
        }
        public string Description
        {
            get => m_ClassTask.Description;
        }
        public string URL
        {
            get => m_ClassTask.URL;
        }
        public bool NeedSubmission
        {
            get => m_ClassTask.NeedSubmission;
        }
        public List<Attachment> Attachments
        {
            get => m_ClassTask.Attachments;
        }
        public bool IsURLPresent
        {
            get => !String.IsNullOrEmpty(m_ClassTask.URL);
        }
        /// <summary>
        /// Requires Attachments to be non-null. An empty list gives false.
        /// </summary>
        public bool IsAttachmentPresent
        {
            get => m_ClassTask.Attachments.Count > 0;
        }
        public string FileName
        {
            get => Submission?.FileName;
        }
        public DateTime SubmissionDate
        {
            // With no submission this yields default(DateTime), i.e. DateTime.MinValue.
            get => Submission?.Date ?? default;
        }
        public DateTime SubmissionDeadLine
        {
            get => m_ClassTask.SubmissionDeadline;
        }
        public bool IsSubmissionDeadLine
        {
            // True up to and including the deadline instant.
            get => DateTime.Now <= m_ClassTask.SubmissionDeadline ? true : false;
        }
        public bool EnabledLable
        {
            // True from the deadline onwards, so at exactly the deadline both flags are true. With
            // a 10:00 deadline: at 09:59 only IsSubmissionDeadLine holds, at 10:00 both hold, and
            // at 10:01 only EnabledLable holds.
            get => DateTime.Now >= m_ClassTask.SubmissionDeadline ? true : false;
        }
        public Color Datecolor
        {
            // Black through the deadline inclusive, red once it has passed.
            get => DateTime.Now <= m_ClassTask.SubmissionDeadline ? Color.Black : Color.Red;
        }
        public int Mark
        {
            get => m_ClassTask.Mark; 
        }
        public int ObtainedMark
        {
            // Shows 0 when there is no submission.
            get => Submission?.Mark ?? 0;
        }
        public VMClassTaskDetail(ClassTask classTask)
        {
            m_ClassTask = classTask;
        }
        /// <summary>
        /// Needed because Submission is an auto-property whose setter raises nothing.
        /// SubmissionPresent is only ever set to true here, so once a file has been seen it stays
        /// true after later fetches.
        /// </summary>
        public void UpdateSubmission()
        {
            NotifyPropertyChanged("FileName");
            NotifyPropertyChanged("SubmissionDate");
            NotifyPropertyChanged("ObtainedMark");

            if (!String.IsNullOrEmpty(FileName))
                SubmissionPresent = true;

            UpdateUserPromt();
        }
        public async Task RefreshDataAsync()
        {
            IsRefreshing = true;

            try
            {
                // Requires B2CAuthService.CurrentUser. If this throws, Submission keeps its
                // previous value.
                Submission = await WebManager.GetSubmissionAsync(B2CAuthService.CurrentUser.UserIdentifier, m_ClassTask.ClassTaskID,m_ClassTask.ClassRoomID);
                UpdateSubmission();
            }
            catch (Exception)
            {
                // Shown instead of the prompt UpdateUserPromt would pick, because that call is
                // skipped on failure.
                ShowMessage(CBResource.ServerNotReachable, true);
            }

            IsRefreshing = false;
        }
        public void UpdateUserPromt()
        {
            // No submission gives a red error when offline or a black will-update note. Any
            // submission, even without a file, gives the tap hint.
            if (Submission == null)
            { 
                if (!CrossConnectivity.Current.IsConnected)
                   ShowMessage(CBResource.SMInternateNotAvailable, true);
                else
                   ShowMessage(CBResource.SMClassTaskWillUpdated, false);
            }
            else
            { 
               ShowMessage(CBResource.SMTapClassTask, false);
            }
        }
        public void ShowMessage(string Message, bool bIsError = false)
        {
            UserPromt = Message;
            if (bIsError)
                UserPromtColor = Color.Red;
            else
                UserPromtColor = Color.Black;
        }
        public string UserPromt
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
                    NotifyPropertyChanged();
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
                    NotifyPropertyChanged();
                }
            }
        }
        public bool IsRefreshing
        {
            get
            {
                return m_isRefreshing;
            }

            set
            {
                if (m_isRefreshing != value)
                {
                    m_isRefreshing = value;
                    NotifyPropertyChanged();
                }
            }
        }
  
      /// <summary>
      /// Raises PropertyChanged only when the value changes.
      /// </summary>
      public bool ShowProgressBar
       {
            get
            {
                return m_ShowProgressBar;
            }

            set
            {
                if (m_ShowProgressBar != value)
                {
                    m_ShowProgressBar = value;
                    NotifyPropertyChanged();
                }
            }
       }
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes, so repeated true
        /// assignments are silent.
        /// </summary>
        public bool SubmissionPresent
        {
            get
            {
                return m_SubmissionPresent;
            }

            set
            {
                if (m_SubmissionPresent != value)
                {
                    m_SubmissionPresent = value;
                    NotifyPropertyChanged();
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the property name. An empty name or no subscriber means no
        /// event.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName] string name = "")
        {
            if (name != "")
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        public object m_SelectedContent;
        public object SelectedContent
        {
            get
            {
                return m_SelectedContent;
            }

            // Discards the value, stores null and always notifies, so a bound list loses its
            // selection right after each tap.
            set
            {
                m_SelectedContent = null;
                NotifyPropertyChanged();
            }
        }
    }
}
