/*
 * Shows the tasks of one classroom, whose id is given to the constructor, as month groups for a
 * grouped list. RefreshListAsync fetches the tasks from WebManager and marks each one read or
 * unread from the local store. UpdateClassTaskList then rebuilds the groups and the status line.
 * Each GroupTaskHeader is itself the list of its tasks, carrying a title. A failed fetch keeps the
 * old groups and shows ServerNotReachable in red.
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
  /// <summary>
  /// Derives from List&lt;ClassTask&gt;, so one object serves a grouped list as both the header and
  /// its items. UpdateClassTaskList sets only GroupTitle, so Key stays 0.
  /// </summary>
  public  class GroupTaskHeader : List<ClassTask>
    {
        public string GroupTitle { get; set; }
        public int Key { get; set; }
        public GroupTaskHeader(List<ClassTask> List) : base(List) { }
    }

    public class VMClassTaskList: INotifyPropertyChanged
    {
        public int ClassRoomID { get; set; }
        public ObservableCollection<GroupTaskHeader> ClassTaskList { get; set; } = new ObservableCollection<GroupTaskHeader>();
        public ObservableCollection<ClassTask> ClassTaskListALL { get; set; } = new ObservableCollection<ClassTask>();
        private bool m_isRefreshing = false;
        public string m_UserPromt = "";
        /// <summary>
        /// Public backing field. Assigning it directly raises no notification.
        /// </summary>
        public Color m_UserPromtColor;


        public VMClassTaskList(int InputClassRoomID)
        {
            ClassRoomID = InputClassRoomID;

        }

        public void UpdateClassTaskList()
        {       
            ClassTaskList.Clear();
            // Groups by Date.Month alone, so tasks from March of two different years share one
            // group. Groups follow the order in which each month first appears in
            // ClassTaskListALL, and tasks keep their source order.
            var monthGroups = from s in ClassTaskListALL
                         group s by s.Date.Month
                         into grp
                         select grp.ToList();

            foreach (var monthTasks in monthGroups.ToList())
            {
                // Every group has at least one task, so FirstOrDefault is never null here. The
                // title is the full month name in the current culture, e.g. "March".
                string GroupTitle = monthTasks.FirstOrDefault().Date.ToString("MMMM");
                // Compares only the month number, so any group whose month equals today's month is
                // titled "This Month", whatever the task's year.
                if (monthTasks.FirstOrDefault().Date.Month == DateTime.Today.Month)
                { GroupTitle = "This Month"; }
                ClassTaskList.Add(new GroupTaskHeader(monthTasks) { GroupTitle = GroupTitle });
            }
            UpdateUserPromt();
        }
        public async Task RefreshListAsync()
        {
            IsRefreshing = true;

            try
            {
                ClassTaskListALL = await WebManager.GetClassTaskAsync(ClassRoomID);

                // The read flags come from the local store before grouping, so the groups carry
                // the current read state.
                foreach (ClassTask task in ClassTaskListALL)
                    task.IsAlreadyRead = ResultManager.IsClassTaskAlreadyRead(task.ClassTaskID);

                UpdateClassTaskList();
            }
            catch (Exception)
            {
                // Also catches errors from the loop and from grouping. The old groups stay on
                // screen.
                ShowMessage(CBResource.ServerNotReachable, true);
            }

            IsRefreshing = false;
        }
        public void UpdateUserPromt()
        {
            // Counts groups, not tasks, but the two are zero together.
            if (ClassTaskList.Count == 0)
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
        /// <summary>
        /// Text first, then red for errors and black otherwise.
        /// </summary>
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
        public object m_SelectedMessage;
        public object SelectedMessage
        {
            get
            {
                return m_SelectedMessage;
            }

            // Ignores the assigned value and always notifies, so the list's selection is cleared
            // right after each tap.
            set
            {
                m_SelectedMessage = null;
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The caller's name fills name. Nothing is raised for an empty name or when no handler is
        /// attached.
        /// </summary>
        void NotifyPropertyChanged([CallerMemberName] string name = "")
        {
            if (name != "")
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public ICommand RefreshCommand
        {
            // Built anew on each read. It awaits RefreshListAsync.
            get => new Command(async () => { await RefreshListAsync(); });
        }
    }
}
