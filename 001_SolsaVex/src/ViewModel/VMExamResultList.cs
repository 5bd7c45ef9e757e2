/*
 * Fetches exam results using the current Filter and shows them in a bound list with a status
 * prompt. RefreshListAsync clears the old results, replaces ResultListAll with the fetched
 * collection and then calls UpdateResultList whether the fetch worked or not. That method copies
 * every result into ResultList in place and picks the prompt. A failed fetch therefore leaves the
 * list empty, and the prompt shows either the offline error or the stay-tuned notice.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using SolsaVex.Model;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace SolsaVex.ViewModel
{
    public class VMExamResultList: INotifyPropertyChanged
    {
        /// <summary>
        /// Read at each refresh and passed to the web call; a change takes effect on the next
        /// RefreshListAsync.
        /// </summary>
        public ExamResultFilters Filter { get; set; } = new ExamResultFilters();

        public ObservableCollection<ExamResult> ResultListAll { get; private set; } = new ObservableCollection<ExamResult>();
        public ObservableCollection<ExamResult> ResultList { get; private set; } = new ObservableCollection<ExamResult>();

        public string m_UserPromt = "";
        public Color m_UserPromtColor;
        bool m_isRefreshing;

        public VMExamResultList()
        {}


        void UpdateResultList()
        {
            
            // Refilled in place so bindings keep the same collection; no filtering is applied
            // locally, every fetched result is copied.
            ResultList.Clear();
            foreach (var item in ResultListAll)
            {
                ResultList.Add(item);
            }

            UpdateUserPromt();
        }

        public async Task RefreshListAsync()
        {
            IsRefreshing = true;

            // Clearing the old collection first means a failed fetch leaves ResultListAll empty
            // rather than showing the previous results.
            ResultListAll.Clear();
            try
            {
                ResultListAll = await AppLogic.WebManager.GetExamResultsAsync(Filter);
            }
            catch (Exception)
            {
                
            }

            // Runs after success and failure alike, so the visible list and prompt always reflect
            // the latest attempt.
            UpdateResultList();

            IsRefreshing = false;
        }

        public void UpdateUserPromt()
        {
            // Empty and offline gives a red error; empty and online a black stay-tuned notice;
            // otherwise a black hint to tap a result.
            if (ResultList.Count == 0)
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    
                    ShowMessage(CBResource.SMInternateNotAvailable, true);
                }
                else
                {
                    ShowMessage(CBResource.ShowExamResultMassageStayTuned);
                }
            }
            else
            {
                ShowMessage(CBResource.ShowMassageTapExamResult);
            }
        }

        /// <summary>
        /// The color is red only when bIsError is true, black otherwise.
        /// </summary>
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
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (name != "")
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// A new Command is created on each read; its lambda awaits RefreshListAsync.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => await RefreshListAsync());
    }
}
