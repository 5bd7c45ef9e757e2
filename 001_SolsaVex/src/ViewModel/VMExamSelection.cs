/*
 * Keeps the exam list for the exam selection page. RefreshCommand fetches every exam from the
 * server into a private cache, and SearchCommand filters that cache by prefix without another
 * request. Both paths end in UpdateExamList, which refills the bound ExamList in place and then
 * sets the empty-list prompt from the connectivity state. UserPromt, UserPromtColor and
 * IsRefreshing raise PropertyChanged only when their value changes, while SelectedExam raises it
 * on each set and stores null. A search typed before the first refresh filters an empty cache.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SolsaVex.AppLogic;
using SolsaVex.Model;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace SolsaVex.ViewModel
{
    /// <summary>
    /// Lists the exams, filtered by the search text (exam ID or exam title).
    /// </summary>
    public class VMExamSelection : INotifyPropertyChanged
    {
        ObservableCollection<Test> ExamListAll { get; set; } = new ObservableCollection<Test>();
        public string SearchText { get; set; } = "";
        public ObservableCollection<Test> ExamList { get; private set; } = new ObservableCollection<Test>();

        public string m_UserPromt = "";
        public Color m_UserPromtColor;
        Boolean m_isRefreshing;

        /// <summary>
        /// A case-insensitive prefix match on the exam ID or the title, e.g. "12" matches exam 123
        /// and "ph" matches "Physics Test 1". An empty SearchText shows every exam.
        /// </summary>
        void UpdateExamList()
        {
            // Starts from the whole cache, so an empty or null SearchText lets every exam through;
            // the filter below is deferred and runs during the copy loop.
            IEnumerable<Test> Exams = ExamListAll;
            if (!string.IsNullOrEmpty(SearchText))
            {
                // The ID's text is compared without case folding and titles with both sides
                // upper-cased; a null TestTitle is skipped instead of throwing.
                Exams = ExamListAll.Where(x => x.TestID.ToString().StartsWith(SearchText)
                    || (x.TestTitle != null && x.TestTitle.ToUpper().StartsWith(SearchText.ToUpper())));
            }
            // ExamList is cleared and refilled rather than replaced, so the view bound to this one
            // ObservableCollection sees the change through its collection events; its setter is
            // private and nothing here assigns a new one.
            ExamList.Clear();
            foreach (var item in Exams)
            {
                ExamList.Add(item);
            }

            // Runs after the copy because the prompt depends on the filtered count.
            UpdateUserPromt();
        }

        public void UpdateUserPromt()
        {
            // Only an empty filtered list sets a prompt, for example a search that matches
            // nothing: offline shows the connectivity message in red, online the stay-tuned
            // message in black.
            if (ExamList.Count == 0)
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    ShowMessage(CBResource.SMInternateNotAvailable, true);
                }
                else
                {
                    ShowMessage(CBResource.SMExamsStayTuned, false);
                }
            }
        }

        public void ShowMessage(string Message, bool bIsError = false)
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

        public async Task RefreshListAsync()
        {
            // Raised before the await so a pull-to-refresh indicator shows during the request; the
            // empty catch means a failed request leaves the cache, the list and the prompt as they
            // were, and the flag is still cleared below.
            IsRefreshing = true;

            try
            {
                ExamListAll = await WebManager.GetExamsAsync();
                UpdateExamList();
            }
            catch (Exception)
            {

            }
            IsRefreshing = false;
        }

        /// <summary>
        /// The argument replaces SearchText, and the cached ExamListAll is filtered again without a
        /// network call.
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                return new Command<string>((string InputSearchText) =>
                {
                    SearchText = InputSearchText;
                    UpdateExamList();
                });
            }
        }

        #region Property Changers
        public string UserPromt
        {
            get { return m_UserPromt; }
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
            get { return m_UserPromtColor; }
            set
            {
                if (m_UserPromtColor != value)
                {
                    m_UserPromtColor = value;
                    NotifyPropertyChanged("UserPromtColor");
                }
            }
        }

        public Boolean IsRefreshing
        {
            get { return m_isRefreshing; }
            set
            {
                if (m_isRefreshing != value)
                {
                    m_isRefreshing = value;
                    NotifyPropertyChanged("IsRefreshing");
                }
            }
        }
        #endregion
        public Object m_SelectedExam;
        /// <summary>
        /// The setter always stores null, so the same exam can be tapped again.
        /// </summary>
        public Object SelectedExam
        {
            get { return m_SelectedExam; }
            set
            {
                m_SelectedExam = null;
                NotifyPropertyChanged("SelectedExam");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            // Skips notifying when the name is empty; each caller here passes an explicit name.
            if (name != "")
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Command runs the async lambda without awaiting it; RefreshListAsync catches its own
        /// fetch errors and resets IsRefreshing itself.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => await RefreshListAsync());
    }
}
