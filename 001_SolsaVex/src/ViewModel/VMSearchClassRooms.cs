/*
 * Builds the grouped classroom list for the discovery page in one pass, then swaps it into the
 * bound CatagoryList. RefreshListAsync collects groups into a local list: the search result when
 * SearchText is set, then the locally stored rooms newest first unless the login is a guest, then
 * each server category. AddGroup drops any group that has no rooms. CatagoryList is cleared and
 * refilled only after every await has succeeded, so a failure keeps the previous groups. The
 * search summary line and the empty-list prompt are set along the way.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SolsaVex.Model;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using Plugin.Connectivity;
using SolsaVex.AppLogic;

namespace SolsaVex.ViewModel
{
    /// <summary>
    /// Classrooms to discover, in groups: the search result (while a search text is set), the
    /// recently viewed rooms on this device, then the server's categories.
    /// </summary>
    public class VMSearchClassRooms : INotifyPropertyChanged
    {
        public ObservableCollection<ModelCatagoryClassRooms> CatagoryList { get; set; } = new ObservableCollection<ModelCatagoryClassRooms>();
        public string SearchText { get; set; } = "";

        public Color m_UserPromtColor;
        public string m_UserPromt = "";
        private bool m_isRefreshing;
        private string m_SearchResult = "";

        /// <summary>
        /// Only the server's categories offer "Show all": the recently viewed rooms and the search
        /// result exist only here and carry no context the server could list them by.
        /// </summary>
        public async Task RefreshListAsync()
        {
            IsRefreshing = true;

            try
            {
                // Groups are gathered in a local list first, so the bound collection is touched
                // only once everything has been fetched; an exception in any await skips the swap
                // below.
                List<ModelCatagoryClassRooms> Groups = new List<ModelCatagoryClassRooms>();

                // An empty SearchText skips the server search and adds no result group.
                if (SearchText != "")
                {
                    ObservableCollection<ClassRoom> Found = await WebManager.SearchClassRoomsAsync(SearchText);
                    // The summary takes the found count and the search text; for example, 3 rooms
                    // found for "math" passes 3 and "math" to the resource format.
                    SearchResult = string.Format(CBResource.SMClassRoomSearchResult, Found.Count, SearchText);
                    AddGroup(Groups, ClassRoomCategories.Result, Found, false);
                }

                if (!SettingsManager.IsGuestLogin)
                {
                    // Sorted newest LastAccessTime first; a guest login gets no such group.
                    AddGroup(Groups, ClassRoomCategories.RecentlyViewed, ResultManager.GetClassRooms().OrderByDescending(x => x.LastAccessTime), false);
                }

                foreach (CatagoryClassRooms item in await WebManager.GetCatagorywiseClassRooms())
                {
                    // Each server category keeps its own header value and the order the server
                    // returns.
                    AddGroup(Groups, item.CatagoryHeader, item.ClassRoomList, true);
                }

                // Clearing and refilling keeps the same bound instance. For example, a result of 2
                // rooms, no stored rooms and 3 non-empty categories yields 4 groups in that order.
                CatagoryList.Clear();
                foreach (var group in Groups)
                {
                    CatagoryList.Add(group);
                }
                UpdateUserPromt();
            }
            catch (Exception)
            {
            }
            IsRefreshing = false;
        }

        void AddGroup(List<ModelCatagoryClassRooms> Groups, ClassRoomCategories Category, IEnumerable<ClassRoom> ClassRooms, bool bShowAll)
        {
            // Materialised once so the count check and the group use the same items; a lazy sort
            // runs only here.
            List<ClassRoom> Rooms = ClassRooms.ToList();
            if (Rooms.Count > 0)
            {
                // HeaderName is the enum member's name from ToString, and the group is built from
                // the list just made.
                Groups.Add(new ModelCatagoryClassRooms(Rooms)
                {
                    CatagoryHeader = Category,
                    HeaderName = Category.ToString(),
                    IsVisibleShowAll = bShowAll
                });
            }
        }

        public void UpdateUserPromt()
        {
            // Counts groups, not rooms; only an empty result sets a prompt, red when offline and
            // black otherwise.
            if (CatagoryList.Count == 0)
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

        public string SearchResult
        {
            get => m_SearchResult;
            set
            {
                if (m_SearchResult != value)
                {
                    m_SearchResult = value;
                    NotifyPropertyChanged();
                    // IsVisibleSearchResult is computed from SearchResult, so its change is raised
                    // here by hand.
                    NotifyPropertyChanged("IsVisibleSearchResult");
                }
            }
        }

        public bool IsVisibleSearchResult => SearchResult != "";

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
                return new Command(async () => await RefreshListAsync());
            }
        }

        public object m_SelectedContent = null;
        public object SelectedContent
        {
            get => m_SelectedContent;
            set
            {
                // Any set stores null and raises a change, so the same classroom can be tapped
                // again.
                m_SelectedContent = null;
                NotifyPropertyChanged();
            }
        }
    }
}
