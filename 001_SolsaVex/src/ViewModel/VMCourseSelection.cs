/*
 * Fetches either the full course list or one classroom's courses, and exposes a searchable bound
 * copy of it with a status prompt. RefreshListAsync stores the fetched collection in CourseListAll
 * and calls UpdateCourseList. That method applies the current SearchText as a prefix filter,
 * refills CourseList in place and sets the prompt. SearchCommand updates SearchText and reruns the
 * same filter over the cached list without fetching again.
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
    public class VMCourseSelection : INotifyPropertyChanged
    {
        /// <summary>
        /// Public and settable, so a change affects the next RefreshListAsync call.
        /// </summary>
        public int ClassRoomId { get; set; }

        /// <summary>
        /// Unfiltered courses from the last successful fetch; the search filter always runs over
        /// this collection, not over CourseList.
        /// </summary>
        ObservableCollection<Course> CourseListAll { get; set; } = new ObservableCollection<Course>();
        public string SearchText { get; set; } = "";
        public ObservableCollection<Course> CourseList { get; private set; } = new ObservableCollection<Course>();

        public string m_UserPromt = "";
        public Color m_UserPromtColor;
        Boolean m_isRefreshing;
       
        public VMCourseSelection(int classroomId)
        {
            ClassRoomId = classroomId;
        }

        void UpdateCourseList()
        {
            IEnumerable<Course> Courses = CourseListAll;
            // An empty search shows every course. Otherwise matching upper-cases both sides and
            // checks only the start of the name, so "ma" matches "Mathematics" but not "Applied
            // Math".
            if ("" != SearchText)
            {
                Courses = CourseListAll.Where(x => x.Name.ToUpper().StartsWith(SearchText.ToUpper()));
            }
            // Refilled in place so the bound collection instance stays the same.
            CourseList.Clear();
            foreach (var item in Courses)
            {
                CourseList.Add(item);
            }
            
            UpdateUserPromt();
        }

        /// <summary>
        /// An empty list sets a message, and it is red either way. When courses exist, the prompt
        /// is cleared.
        /// </summary>
        public void UpdateUserPromt()
        {
            if (CourseList.Count == 0)
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    
                    ShowMessage(CBResource.SMInternateNotAvailable, true);
                } 
                else
                {
                    ShowMessage(CBResource.CourceNotAvailable, true);
                }
            }
            else
            {
                // An empty message with bIsError false also resets the color to black.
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

        /// <summary>
        /// ClassRoomId 0 loads the full course list, and any other value loads that classroom's
        /// courses. A failed fetch keeps the previous lists and updates the prompt for them.
        /// </summary>
        public async Task RefreshListAsync()
        {
            IsRefreshing = true;

            try
            {
                if (ClassRoomId == 0)
                {
                    CourseListAll = await WebManager.GetCoursesAsync();
                }
                else
                {
                    CourseListAll = await WebManager.GetClassCoursesAsync(ClassRoomId);
                }

                UpdateCourseList();
            }
            catch (Exception)
            {
                UpdateUserPromt();
            }
            IsRefreshing = false;
        }

        public ICommand SearchCommand
        {
            get
            {
                // A new Command is built on every read of SearchCommand; the search text arrives
                // as the command parameter.
                return new Command<string>((string InputSearchText) =>
                {
                    // Stored before filtering because UpdateCourseList reads SearchText, and a
                    // later refresh reapplies the same filter to the new data.
                    SearchText = InputSearchText;
                    UpdateCourseList();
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
        public Object m_SelectedCourse;
        public Object SelectedCourse
        {
            get { return m_SelectedCourse; }
            set
            {
                // Any assignment stores null and raises a change, so the getter returns null
                // unless the public field is written directly.
                m_SelectedCourse = null;
                NotifyPropertyChanged("SelectedCourse");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (name != "")
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// A fresh Command is created on each read; its lambda awaits RefreshListAsync.
        /// </summary>
        public ICommand RefreshCommand => new Command(async () => await RefreshListAsync());
    }
}
