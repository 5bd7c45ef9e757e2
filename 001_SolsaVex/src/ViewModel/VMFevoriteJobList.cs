/*
 * Shows the jobs the user saved, read synchronously from the local store through ResultManager
 * into the bound SavedJobList. RefreshList clears and refills that collection in place, sets the
 * empty-list prompt and turns the pull indicator off. DeleteAllCommand clears the store and then
 * calls RefreshList, so the emptied list and its prompt show at once. Property changes are raised
 * only on a real change, except SelectedSavedJob, which stores null on each set.
 */
using SolsaVex.AppLogic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SolsaVex.Model;
using Xamarin.Forms;

namespace SolsaVex.ViewModel
{
    /// <summary>
    /// The saved jobs, read from the local database.
    /// </summary>
    public class VMFevoriteJobList : INotifyPropertyChanged
    {
        public ObservableCollection<Job> SavedJobList { get; private set; } = new ObservableCollection<Job>();

        public string m_UserPromt = "";
        public Color m_UserPromtColor;
        private bool m_isRefreshing = false;

        /// <summary>
        /// Refills the bound collection in place. The database read is synchronous, so the pull
        /// indicator is only switched off here.
        /// </summary>
        public void RefreshList()
        {
            SavedJobList.Clear();
            // Each refresh reads the whole saved list again; jobs are added in the order
            // ResultManager returns them.
            foreach (Job job in ResultManager.GetFevoriteJob())
            {
                SavedJobList.Add(job);
            }
            UpdateUserPromt();
            IsRefreshing = false;
        }

        public void UpdateUserPromt()
        {
            // No connectivity check here, unlike the server lists, because the data is local; the
            // prompt is black, not an error.
            if (SavedJobList.Count == 0)
            {
                ShowMessage(CBResource.SMNoSavedJobs, false);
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
            get => m_UserPromt;
            set
            {
                if (m_UserPromt != value)
                {
                    m_UserPromt = value;
                    // CallerMemberName fills in UserPromt, so renaming the property also renames
                    // the event name.
                    NotifyPropertyChanged();
                }
            }
        }

        public Color UserPromtColor
        {
            get => m_UserPromtColor;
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
            get => m_isRefreshing;
            set
            {
                if (m_isRefreshing != value)
                {
                    m_isRefreshing = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public object m_SelectedSavedJob = null;
        public object SelectedSavedJob
        {
            get => m_SelectedSavedJob;
            set
            {
                // Any set stores null and raises a change, so tapping the same saved job again
                // still fires.
                m_SelectedSavedJob = null;
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged([CallerMemberName]string name = "")
        {
            if (name != "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// RefreshList is passed as an Action, so the refresh finishes before the command returns.
        /// </summary>
        public ICommand RefreshCommand => new Command(RefreshList);

        /// <summary>
        /// Removes every saved job, then reads the list back.
        /// </summary>
        public ICommand DeleteAllCommand => new Command(() =>
        {
            ResultManager.DeleteFavoriteJob();
            RefreshList();
        });
    }
}
