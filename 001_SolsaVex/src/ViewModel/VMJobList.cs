/*
 * Fetches jobs from the server with the current Filter and shows them through the bound JobList.
 * RefreshCommand calls RefreshListAsync, which replaces JobListAll with the fetched collection,
 * refills JobList in place and then sets the empty-list prompt from connectivity and Type.
 * IsRefreshing brackets the fetch for the pull indicator. Setters raise PropertyChanged only on a
 * real change, except SelectedJob.
 */
using SolsaVex.AppLogic;
using SolsaVex.Model;
using Plugin.Connectivity;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SolsaVex.ViewModel
{
    /// <summary>
    /// View model for the job lists (all jobs and recommended jobs). Filter is passed unchanged to
    /// the fetch on each refresh; Type only chooses the empty-list prompt.
    /// </summary>
    public class VMJobList : INotifyPropertyChanged
    {
        public Color m_UserPromtColor;
        /// <summary>
        /// Read only by UpdateUserPromt; it defaults to the all-jobs list.
        /// </summary>
        public JobListType Type { get; set; } = JobListType.AllJobs;
        public JobFilters Filter { get; set; } = new JobFilters();
        public ObservableCollection<Job> JobListAll { get; private set; } = new ObservableCollection<Job>();
        public ObservableCollection<Job> JobList { get; private set; } = new ObservableCollection<Job>();
        private bool m_isRefreshing = false;
        public string m_UserPromt = "";

        void UpdateJobList()
        {
            // Cleared and refilled rather than replaced, so the bound instance reports the new
            // items; every fetched job is copied and none is filtered.
            JobList.Clear();
            foreach (Job job in JobListAll)
                JobList.Add(job);
            UpdateUserPromt();
        }

        public async Task RefreshListAsync()
        {
            // Set before the await so the indicator shows during the request; the empty catch
            // keeps the previous lists and prompt when the fetch fails, and the flag is turned off
            // either way.
            IsRefreshing = true;

            try
            {
                JobListAll = await WebManager.GetJobsAsync(Filter);
                UpdateJobList();
            }
            catch (Exception)
            {

            }

            IsRefreshing = false;
        }

        public void UpdateUserPromt()
        {
            if (JobList.Count == 0)
            {
                // Connectivity is checked first, so being offline always wins over Type. For
                // example, an empty recommended list shows the red connectivity message while
                // offline, and the black recommended-jobs message while online.
                if (!CrossConnectivity.Current.IsConnected)
                    ShowMessage(CBResource.SMInternateNotAvailable, true);
                else if (Type == JobListType.RecommendedJobs)
                    ShowMessage(CBResource.SMRecommendedJobsStayTuned, false);
                else
                    ShowMessage(CBResource.SMJobsStayTuned, false);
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
                    // CallerMemberName supplies UserPromt as the event name; the other setters
                    // here rely on it in the same way.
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

        public object m_SelectedJob;
        /// <summary>
        /// Any set stores null and raises a change, so the same job can be tapped again.
        /// </summary>
        public object SelectedJob
        {
            get
            {
                return m_SelectedJob;
            }

            set
            {
                m_SelectedJob = null;
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        void NotifyPropertyChanged([CallerMemberName] string name = "")
        {
            if (name != "")
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public ICommand RefreshCommand
        {
            // A new Command is built on each read. Its async lambda is not awaited by Command, and
            // RefreshListAsync handles its own fetch errors.
            get => new Command(async () => { await RefreshListAsync(); });
        }
    }
}
