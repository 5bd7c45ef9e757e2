/*
 * Lists the classrooms of one category, with a prefix search and a status header. RefreshListAsync
 * fetches the full set into ClassRoomListALL. UpdateClassRoomList then filters that set into
 * ClassRoomList in place. Finally UpdateUserPromt sets the header text and colour, based on
 * whether the filtered list is empty and whether the device is online. HeaderIsVisible is computed
 * from UserPromt, so the prompt setter raises change notifications for both names.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using SolsaVex.Model;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using Plugin.Connectivity;
using SolsaVex.AppLogic;

namespace SolsaVex.ViewModel
{
    public class VMAllClassRoom : INotifyPropertyChanged
    {
        public ClassRoomCategories ClassRoomCategory { get; set; }
        public bool HeaderIsVisible
        {
            get => UserPromt != "";
        }

        /// <summary>
        /// Holds the unfiltered result of the last successful fetch. It is replaced wholesale
        /// without raising a change; only ClassRoomList is updated in place for observers.
        /// </summary>
        public ObservableCollection<ClassRoom> ClassRoomListALL { get; set; } = new ObservableCollection<ClassRoom>();
        public ObservableCollection<ClassRoom> ClassRoomList { get; set; } = new ObservableCollection<ClassRoom>();
        public string SearchText { get; set; } = "";

        public Color m_UserPromtColor;
        public string m_UserPromt = "";
        private bool m_isRefreshing;

        /// <summary>
        /// The category decides what RefreshListAsync fetches. Both lists stay empty until the
        /// first refresh.
        /// </summary>
        public VMAllClassRoom(ClassRoomCategories InputCategory)
        {
            ClassRoomCategory = InputCategory;
        }

        public void UpdateClassRoomList()
        {
            var result = ClassRoomListALL.AsEnumerable();
            if ("" != SearchText)
            {
                // A case-insensitive prefix match: the search "ma" keeps "Math Lab" but not
                // "Drama". An empty search keeps every room.
                result = result.Where(x => x.Name.ToUpper().StartsWith(SearchText.ToUpper()));
            }

            // Clearing and re-adding keeps the same collection instance, so observers get
            // collection-change events rather than needing a new reference.
            ClassRoomList.Clear();
            foreach (var item in result)
            {
                ClassRoomList.Add(item);
            }
            UpdateUserPromt();
        }

        public async Task RefreshListAsync()
        {
            // IsRefreshing brackets the fetch. Because the catch swallows errors from the fetch or
            // the filter, the reset below always runs.
            IsRefreshing = true;

            try
            {
                ClassRoomListALL = await WebManager.GetTypeRelatedClassRoomS(ClassRoomCategory);
                UpdateClassRoomList();
            }
            catch (Exception )
            {
                // On failure, both lists keep their previous contents, and this red message
                // replaces whatever UpdateUserPromt last showed.
                ShowMessage(CBResource.ServerNotReachable, true);
            }
            IsRefreshing = false;
        }

        public void UpdateUserPromt()
        {
            // An empty list, including one emptied by the search filter, shows either red offline
            // text or a black update notice. A non-empty list clears the prompt, which hides the
            // header.
            if (ClassRoomList.Count == 0)
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    ShowMessage(CBResource.SMInternateNotAvailable, true);
                }
                else
                {
                    ShowMessage(CBResource.SMClassRoomWillUpdated);
                }
            }
            else
            {
                ShowMessage("");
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
            get { return m_UserPromt; }
            set
            {
                if (m_UserPromt != value)
                {
                    m_UserPromt = value;
                    NotifyPropertyChanged("UserPromt");
                    NotifyPropertyChanged("HeaderIsVisible");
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

        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged([CallerMemberName]string name = "")
        {
            if (name != "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                // Each read builds a new Command. The refresh it starts runs on without the
                // invoker awaiting it.
                return new Command(async () => await RefreshListAsync());
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                // The command parameter becomes the search text, and the list is refiltered at
                // once.
                return new Command<string> (
                    (string InputSearchText) =>
                    {
                        SearchText = InputSearchText;
                        UpdateClassRoomList();
                    }
                );
            }
        }

        public object m_SelectedClassRoom = null;
        public object SelectedClassRoom
        {
            get => m_SelectedClassRoom;
            set
            {
                // As with alerts, the assigned value is discarded. Storing null and notifying
                // clears the bound selection.
                m_SelectedClassRoom = null;
                NotifyPropertyChanged();
            }
        }
    }
}
