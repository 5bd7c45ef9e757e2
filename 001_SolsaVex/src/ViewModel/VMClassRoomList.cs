/*
 * Keeps the user's classrooms, read from a local store through ResultManager. They are filtered by
 * a search prefix and ordered by LastAccessTime, newest first. RefreshListAsync loads the stored
 * list, rebuilds the filtered view, then calls SyncDBWithServer until one sync has succeeded. A
 * sync fetches the user's classrooms from WebManager, writes them to the store, reloads them and
 * rebuilds the view. Guest logins skip both the store read and the server sync. All errors are
 * swallowed.
 */
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.Services.Authontication;
using Newtonsoft.Json;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SolsaVex.ViewModel
{
    public class VMClassRoomList: INotifyPropertyChanged
    {
        /// <summary>
        /// The unfiltered source. It is replaced wholesale by store reads, while ClassRoomList is
        /// the filtered, sorted copy refilled in place.
        /// </summary>
        public ObservableCollection<ClassRoom> ClassRoomListALL { get; set; } = new ObservableCollection<ClassRoom>();
        public string SearchText { get; set; } = "";
        public ObservableCollection<ClassRoom> ClassRoomList { get; set; } = new ObservableCollection<ClassRoom>();
        /// <summary>
        /// Set only after a non-null server list has been written to the store. A failure or a null
        /// result leaves it false, so the next refresh tries again. The flag is per instance.
        /// </summary>
        bool m_bSynckedDBWithServer = false;
        /// <summary>
        /// Public backing field. Assigning it directly skips notification.
        /// </summary>
        public Color m_UserPromtColor;

        /// <summary>
        /// An empty SearchText keeps every classroom. Otherwise a case-insensitive prefix match on
        /// Name applies: "ma" keeps "Maths 7" but drops "Applied Maths". The result is then ordered
        /// by LastAccessTime, descending.
        /// </summary>
        public void UpdateClassRoomList()
        { 
            IEnumerable<ClassRoom> SearchList;
            if (SearchText == "")
                SearchList = ClassRoomListALL;
            else
                SearchList = ClassRoomListALL.Where(x => x.Name.StartsWith(SearchText, StringComparison.OrdinalIgnoreCase));

            ClassRoomList.Clear();
            foreach (ClassRoom classRoom in SearchList.OrderByDescending(x => x.LastAccessTime))
                ClassRoomList.Add(classRoom);

            // Raises PropertyChanged with the name "UpdateClassRoomList", which is not a property
            // of this class. Only a listener that checks for that exact string reacts.
            NotifyPropertyChanged("UpdateClassRoomList");
            UpdateUserPromt();
        }
        private bool m_isRefreshing = false;
        public string m_UserPromt = "";
        public async Task RefreshListAsync()
        {
            IsRefreshing = true;

            
            try
            {
                // For a guest, ClassRoomListALL keeps whatever it holds (initially empty), and the
                // view is rebuilt from that.
                if (!SettingsManager.IsGuestLogin)
                {
                    ClassRoomListALL = ResultManager.GetClassRooms();
                }

                UpdateClassRoomList();
            }
            catch (Exception)
            {

            }

            IsRefreshing = false;
            // Awaited after IsRefreshing has already been set false, so no refresh indicator shows
            // during the server call.
            if (!m_bSynckedDBWithServer)
            { 
               await SyncDBWithServer();
            }
        }
        public async Task SyncDBWithServer()
        {
            if (!SettingsManager.IsGuestLogin)
            {

                try
                {
                   // Needs B2CAuthService.CurrentUser to be set. Otherwise the dereference throws
                   // and the catch below absorbs it.
                   ObservableCollection<ClassRoom> ServerClassRooms = await WebManager.GetClassRoomsAsync(B2CAuthService.CurrentUser.UserIdentifier);
                   // A null result leaves the store, ClassRoomListALL and the flag unchanged. The
                   // view is still rebuilt below from the existing list.
                   if(ServerClassRooms !=null)
                   { 
                      ResultManager.SyncClassRoomsToDB(ServerClassRooms);
                      // Reloads from the store after writing, so the list shows the store's merged
                      // content rather than the raw server reply.
                      ClassRoomListALL = ResultManager.GetClassRooms();
                      m_bSynckedDBWithServer = true;
                   }
                   UpdateClassRoomList();
                }
                catch (Exception)
                {

                }
            }
        }
        public void UpdateUserPromt()
        {
            // An empty filtered list gives a red offline error or a black will-update note.
            // Otherwise the tap hint shows. A search with no matches also counts as empty here.
            if(ClassRoomList.Count==0)
            { 
               if (!CrossConnectivity.Current.IsConnected)
               ShowMessage(CBResource.SMInternateNotAvailable, true);
              else
                ShowMessage(CBResource.SMClassRoomWillUpdated, false);
            }
            else
               ShowMessage(CBResource.SMTapClassTopic, false);
        }
        /// <summary>
        /// Sets text, then colour: red when bIsError is true, black otherwise.
        /// </summary>
        public void ShowMessage(string Message,bool bIsError=false)
        {
            UserPromt = Message;
            if (bIsError)
                UserPromtColor = Color.Red;
            else 
                UserPromtColor =  Color.Black;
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

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Uses the caller's member name unless one is given, as at 333. Empty names and the
        /// no-handler case raise nothing.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName] string name = "")
        {
            if (name != "")
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// The command parameter becomes the new SearchText, and the view is refiltered at once
        /// from ClassRoomListALL without refetching.
        /// </summary>
        public ICommand SearchCommand
        {
            get => new Command<string>((string InputSearchText) => { 
                  SearchText = InputSearchText; 
                  UpdateClassRoomList();
            });
        }
        public ICommand RefreshCommand
        {
            // A new Command is built on each read. It awaits RefreshListAsync, which also runs the
            // pending server sync.
            get => new Command(async () => {await RefreshListAsync();});
        }
    }
}
