/*
 * Holds the tutor list a page binds to, together with a one-line prompt, its color and a refresh
 * flag. RefreshCommand runs RefreshListAsync, which fetches tutors through WebManager using
 * Filter, stores them in TutorListAll and copies them into TutorList. UpdateUserPromt then picks a
 * prompt from the list count and the network state. Each bindable property raises PropertyChanged
 * only when its value actually changes.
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
    public class VMTutorList : INotifyPropertyChanged
    {
        /// <summary>
        /// Replaced wholesale on each successful fetch. Views should bind to TutorList, whose
        /// instance never changes.
        /// </summary>
        public ObservableCollection<Tutor> TutorListAll { get; private set; } = new ObservableCollection<Tutor>();
        public ObservableCollection<Tutor> TutorList { get; private set; } = new ObservableCollection<Tutor>();
        public TutorFilters Filter
        {
            get;
            set;
        } = new TutorFilters();

        public string m_UserPromt = "";
        public Color m_UserPromtColor;
        private bool m_isRefreshing = false;

        public object m_SelectedTutor = null;

        /// <summary>
        /// Clears and refills the same TutorList instance instead of assigning a new one, so a
        /// bound view sees the change through collection-change events. The prompt is refreshed
        /// last because it depends on the new count.
        /// </summary>
        private void UpdateTutorList()
        {
            TutorList.Clear();
            foreach (Tutor tut in TutorListAll)
            {
                TutorList.Add (tut);
            }
            UpdateUserPromt ();
        }
        /// <summary>
        /// If the fetch throws, the list keeps its previous items and the prompt tells of the
        /// failure. IsRefreshing is reset either way, so the refresh indicator always stops.
        /// </summary>
        public async System.Threading.Tasks.Task RefreshListAsync()
        {
            IsRefreshing = true;
            try
            {
                TutorListAll = await WebManager.GetTutoresAsync(Filter);
                UpdateTutorList();
            }
            catch (Exception)
            {
                ShowMessage (CBResource.ServerNotReachable, true);
            }
            IsRefreshing = false;
        }
        /// <summary>
        /// When tutors are present, the tap-for-details hint shows. When there are none, a red
        /// no-internet message shows if offline; otherwise a neutral stay-tuned message shows.
        /// </summary>
        public void UpdateUserPromt()
        {
            if (TutorList.Count == 0)
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    ShowMessage (CBResource.SMInternateNotAvailable, true);
                }
                else
                {
                    ShowMessage (CBResource.SMTutorStayTuned, false);
                }
            }
            else
            {
                ShowMessage (CBResource.SMTutorTapDetails, false);
            }
        }
        /// <summary>
        /// Red marks errors and black marks everything else. The color is set on every call, so a
        /// later neutral message clears an earlier red one.
        /// </summary>
        public void ShowMessage (string Message, bool bIsError = false)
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
                    NotifyPropertyChanged ("UserPromt");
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
        public object SelectedTutor
        {
            get
            {
                return m_SelectedTutor;
            }
            set
            {
                // Any assigned value is dropped and null is stored, so the selection reads as
                // empty again after each pick, and the notice tells the view.
                m_SelectedTutor = null;
                NotifyPropertyChanged("SelectedTutor");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Skips the event for an empty name. With no argument, CallerMemberName supplies the
        /// calling member's name.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (name != "")
            {
                PropertyChanged?.Invoke(this,
                    new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// A new Command is built on each read. Its action awaits RefreshListAsync, which already
        /// catches fetch errors.
        /// </summary>
        public ICommand RefreshCommand
        {
            get
            {
                return new Command(async () => {
                    await RefreshListAsync();
                });
            }
        }
    }
}
