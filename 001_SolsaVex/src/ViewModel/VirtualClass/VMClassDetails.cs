/*
 * Backs a class-room details page. Fixed fields come straight from the ClassRoom passed in.
 * RefreshListAsync fetches the class's courses, and UpdateTopicList then fetches each course's
 * topics into one group per course. Creator details load separately through
 * RefreshCreaterDetailsAsync. A prompt line, its color, a refresh flag and a header-expansion flag
 * track the load. The enrollment status drives both bindable text and a plain event for other
 * listeners.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Plugin.Connectivity;

using SolsaVex.Model;
using SolsaVex.AppLogic;
using System.Threading.Tasks;

namespace SolsaVex.ViewModel.VirtualClass
{
    public class VMClassDetails : INotifyPropertyChanged
    {
        private ClassEnrollmentStatus m_EnrollmentStatus = ClassEnrollmentStatus.Unknown;
        public ClassRoom ClassRoom
        {
            get;
            set;
        }
        /// <summary>
        /// Raised after the property notices whenever EnrollmentStatus actually changes. It carries
        /// no arguments, so handlers read EnrollmentStatus themselves.
        /// </summary>
        public delegate void OnEnrollmentStatusChanged();
        public event OnEnrollmentStatusChanged OnEnrollmentStatusChangedEvent;
        /// <summary>
        /// Replaced by each successful course fetch. UpdateTopicList reads it to build
        /// CourseTopicList, whose instance stays the same for bindings.
        /// </summary>
        private ObservableCollection<Course> CourseListAll { get; set; } = new ObservableCollection<Course>();
        public ObservableCollection<GroupCourseTopic> CourseTopicList { get; private set; } = new ObservableCollection<GroupCourseTopic>();
        /// <summary>
        /// These are plain flags with no change notice. UpdateUserPromt sets UpdateCoveredTopics to
        /// true when the topic list is empty.
        /// </summary>
        public bool UpdateCoveredTopics { get; set;} = true;
        public bool UpdateCreatedBy { get; set; } = true;

        /// <summary>
        /// InputClassRoom is stored as given. The pass-through properties below read it on every get.
        /// </summary>
        public VMClassDetails(ClassRoom InputClassRoom)
        {
            ClassRoom = InputClassRoom;
        }

        public string ClassRoomName
        {
            get
            {
                return ClassRoom.Name;
            }
        }
        public string Description
        {
            get
            {
                return ClassRoom.Description;
            }
        }
        public string WhatToExpect
        {
            get
            {
                return ClassRoom.WhatToExpect;
            }
        }
        public bool ShowWhatToExpect
        {
            get
            {
                // Both null and empty hide the section; Prerequisites below follows the same rule.
                return !String.IsNullOrEmpty(ClassRoom.WhatToExpect);
            }
        }
        public string Prerequisites
        {
            get
            {
                return ClassRoom.Prerequisites;
            }
        }
        public bool ShowPrerequisites
        {
            get
            {
                return !String.IsNullOrEmpty(ClassRoom.Prerequisites);
            }
        }
        public DateTime ModifiedDate
        {
            get
            {
                return ClassRoom.ModifiedDate;
            }
        }
        public ImageSource ImageURL
        {
            get
            {
                return ClassRoom.ImageURL;
            }
        }

        public ClassEnrollmentStatus EnrollmentStatus
        {
            get
            {
                return m_EnrollmentStatus;
            }
            set
            {
                if(m_EnrollmentStatus != value)
                {
                    m_EnrollmentStatus = value;
                    NotifyPropertyChanged("EnrollmentStatus");
                    NotifyPropertyChanged("ShowEnrolment");
                    NotifyPropertyChanged("EnrolmentText");
                    OnEnrollmentStatusChangedEvent?.Invoke();
                }
            }
        }
        /// <summary>
        /// Offered only for NotEnrolled; Unknown, pending and any other status hide it.
        /// </summary>
        public bool ShowEnrolment
        {
            get
            {
                return ((m_EnrollmentStatus == ClassEnrollmentStatus.NotEnrolled) ? true : false);
            }
        }
        /// <summary>
        /// A guest always gets the guest prompt, whatever the status. Otherwise only a pending
        /// enrollment has text, and every other status gives an empty string.
        /// </summary>
        public string EnrolmentText
        {
            get
            {
                string sEnrolment = "";
                if(SettingsManager.IsGuestLogin)
                {
                    sEnrolment = CBResource.GuestEnrolmentPrompt;
                }
                else
                {
                    if(m_EnrollmentStatus == ClassEnrollmentStatus.EnrollmentPending)
                    {
                        sEnrolment = CBResource.PendingEnrolmentPrompt;
                    }
                }
                return sEnrolment;
            }
        }
        /// <summary>
        /// Depends on the creator record's name, so the initial CreaterInfo decides what shows
        /// before RefreshCreaterDetailsAsync completes.
        /// </summary>
        public bool IsVisibleCreatedBy
        {
            get
            {
                return ClassRoomCreater.CreaterName != null;
            }
        }

        /// <summary>
        /// Awaited by RefreshListAsync, so its errors reach RefreshListAsync's catch. It fetches
        /// topics one course at a time, in course order, and adds a group per course. Counts are
        /// sums over the course's topics, e.g. topics with 2 and 3 videos give VideoCount 5.
        /// </summary>
        public async Task UpdateTopicList()
        {
            CourseTopicList.Clear ();
            foreach(Course course in CourseListAll)
            {
                var topics = await WebManager.GetCourseContentAsync (course.CourseID);
                CourseTopicList.Add (new GroupCourseTopic(topics.ToList()) { GroupTitle = course.Name,
                    VideoCount = topics.Select(x => x.Videos.Count).Sum(),
                    ArticleCount = topics.Select(x => x.Articles.Count).Sum()});
            }
            // IsRefreshNeeded is derived from the count, so its notice is raised by hand once the
            // groups are built.
            NotifyPropertyChanged("IsRefreshNeeded");
            UpdateUserPromt();
        }
        /// <summary>
        /// The header collapses before loading; UpdateUserPromt expands it again if no topics
        /// arrive. IsRefreshing turns false once the topic requests finish. A failed request
        /// clears the topics and shows the error with the header, so the topics can be opened
        /// again to retry.
        /// </summary>
        public async System.Threading.Tasks.Task RefreshListAsync()
        {
            IsRefreshing = true;
            try
            {
                ExpandHeader = false;
                CourseListAll = await WebManager.GetClassCoursesAsync(ClassRoom.ClassRoomID);
                await UpdateTopicList();
            }
            catch (Exception)
            {
                // An empty list lets UpdateUserPromt reopen the header for a retry; the error then
                // replaces its message.
                CourseTopicList.Clear();
                UpdateUserPromt();
                ShowMessage(CBResource.ServerNotReachable, true);
            }
            IsRefreshing = false;
        }
        /// <summary>
        /// Errors are swallowed, leaving the previous creator record in place and the prompt
        /// unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task RefreshCreaterDetailsAsync()
        {
            try
            {
                ClassRoomCreater = await WebManager.GetOrganizationAboutAsync(ClassRoom.ClassRoomID);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Does nothing when topics are present, so the current prompt stays. When there are none,
        /// it shows offline or wait text and reopens the header.
        /// </summary>
        public void UpdateUserPromt()
        {
            if (CourseTopicList.Count == 0)
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    ShowMessage(CBResource.SMInternateNotAvailable, true);
                }
                else
                {
                    ShowMessage(CBResource.SMTopicsWillUpdated, false);
                }
                UpdateCoveredTopics = true;
                ExpandHeader = true;
            }
        }
        /// <summary>
        /// Red marks errors and black marks everything else. Every call sets the color, so a
        /// neutral message clears an earlier red one.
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

        public string m_UserPromt = "";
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
        public Color m_UserPromtColor;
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
        bool m_isRefreshing = false;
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
        bool m_ExpandHeader = false;
        public bool ExpandHeader
        {
            get
            {
                return m_ExpandHeader;
            }
            set
            {
                if (m_ExpandHeader != value)
                {
                    m_ExpandHeader = value;
                    NotifyPropertyChanged("ExpandHeader");
                }
            }
        }
        /// <summary>
        /// True while no course groups are loaded, including after a failed refresh.
        /// </summary>
        public bool IsRefreshNeeded
        {
            get
            {
                return CourseTopicList.Count == 0;
            }
        }

        /// <summary>
        /// This is a public backing property, and assigning it directly bypasses both change
        /// notices raised by ClassRoomCreater.
        /// </summary>
        public CreaterInfo m_ClassRoomCreater { get; set; } = new CreaterInfo();
        public CreaterInfo ClassRoomCreater
        {
            get
            {
                return m_ClassRoomCreater;
            }
            set
            {
                if (m_ClassRoomCreater != value)
                {
                    m_ClassRoomCreater = value;
                    NotifyPropertyChanged ("ClassRoomCreater");
                    NotifyPropertyChanged ("IsVisibleCreatedBy");
                }
            }
        }

        /// <summary>
        /// Starts false, and nothing in this class sets it.
        /// </summary>
        bool m_ShowActivity = false;
        public bool ShowActivity
        {
            get
            {
                return m_ShowActivity;
            }
            set
            {
                if (m_ShowActivity != value)
                {
                    m_ShowActivity = value;
                    NotifyPropertyChanged ("ShowActivity");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Skips the event for an empty name. With no argument, CallerMemberName supplies the
        /// caller's name.
        /// </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (name != "")
            {
                PropertyChanged?.Invoke(this,
                    new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }
    }
}
