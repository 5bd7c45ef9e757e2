/*
 * Fetches institutes from the server with the current Filter and shows them in InstituteList.
 * RefreshCommand runs RefreshListAsync, which stores the result as InstituteListAll, copies it
 * item by item into the bound InstituteList and then sets the empty-list prompt. Filter is read at
 * each fetch, so a change to it takes effect on the next refresh. Setters raise PropertyChanged
 * only on a real change, except Selectedinstitute, which resets to null on each set.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Xamarin.Forms;
using System.Windows.Input;
using Plugin.Connectivity;

using SolsaVex.Model;
using SolsaVex.AppLogic;

namespace SolsaVex.ViewModel
{
    /// <summary>
    /// View model for the institute list page. InstituteList is the bound copy, rebuilt from
    /// InstituteListAll after each fetch.
    /// </summary>
    public class VMInstituteList : INotifyPropertyChanged
    {
        /// <summary>
        /// Replaced by the fetched collection on each successful refresh, so a reference read
        /// before a refresh keeps the old items.
        /// </summary>
        public ObservableCollection<Institute> InstituteListAll { get; private set; } = new ObservableCollection<Institute>();
        public ObservableCollection<Institute> InstituteList { get; private set; } = new ObservableCollection<Institute>();
        public InstituteFilters Filter
        {
            get;
            set;
        } = new InstituteFilters();

        public string m_UserPromt = "";
        public Color m_UserPromtColor;
        private bool m_isRefreshing = false;

        public object m_Selectedinstitute = null;

        private void UpdateInstituteList()
        {
            // Refilled in place rather than replaced, so the binding on this one instance sees the
            // items through collection events; nothing is filtered here, and every fetched
            // institute is copied.
            InstituteList.Clear();
            foreach (Institute inst in InstituteListAll)
            {
                InstituteList.Add(inst);
            }
            UpdateUserPromt();
        }

        public async System.Threading.Tasks.Task RefreshListAsync()
        {
            // Set before the await so the pull indicator shows during the request. A failing fetch
            // is swallowed by the empty catch, leaving both lists and the prompt unchanged, and
            // the flag is cleared either way.
            IsRefreshing = true;
            try
            {
                // Filter is sent as it stands at this moment.
                InstituteListAll = await WebManager.GetInstitutesAsync(Filter);
                UpdateInstituteList();
            }
            catch (Exception)
            {
            }
            IsRefreshing = false;
        }

        public void UpdateUserPromt()
        {
            // Only an empty list gets a prompt: the red connectivity message when offline, the
            // black stay-tuned message otherwise. For example, a fetch that returns zero
            // institutes while online shows the stay-tuned text.
            if (InstituteList.Count == 0)
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    ShowMessage(CBResource.SMInternateNotAvailable, true);
                }
                else
                {
                    ShowMessage(CBResource.SMInstituteStayTuned, false);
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
                    NotifyPropertyChanged("IsRefreshing");
                }
            }
        }
        /// <summary>
        /// The setter always stores null, so the same institute can be tapped again.
        /// </summary>
        public object Selectedinstitute
        {
            get
            {
                return m_Selectedinstitute;
            }
            set
            {
                m_Selectedinstitute = null;
                NotifyPropertyChanged("Selectedinstitute");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (name != "")
            {
                PropertyChanged?.Invoke(this,
                    new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                // Command starts the async lambda but does not await it; RefreshListAsync handles
                // its own fetch errors.
                return new Command(async () => {
                    await RefreshListAsync();
                });
            }
        }
    }
}
