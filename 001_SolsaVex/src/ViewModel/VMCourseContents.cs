/*
 * Loads one course's topics from the web, marks each video and article as already done from
 * locally kept results, and exposes them to bindings as a topic list plus flat video and article
 * lists. RefreshListAsync fetches into CourseTopicListAll, sets the done flags, then calls
 * UpdateCourseTopicList. That method rebuilds the three bound collections in place, raises changes
 * for the computed visibility flags and finally chooses the prompt text and color. Setting any
 * selection property stores null, and IsRefreshing brackets each refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using SolsaVex.AppLogic;
using SolsaVex.Model;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace SolsaVex.ViewModel
{
    public class VMCourseContents: INotifyPropertyChanged
    {   
        /// <summary>
        /// Course whose content is fetched; fixed at construction and passed to WebManager on every
        /// refresh.
        /// </summary>
        int m_CourseID;

        /// <summary>
        /// Last fetched topics; replaced as a whole on each successful refresh, and the bound lists
        /// below are copied from it.
        /// </summary>
        public ObservableCollection<CourseTopic> CourseTopicListAll { get; private set; } = new ObservableCollection<CourseTopic>();
        public ObservableCollection<CourseTopic> CourseTopicList { get; private set; } = new ObservableCollection<CourseTopic>();
        /// <summary>
        /// The video and article lists flatten the contents of every topic in topic order, so two
        /// topics with 2 and 3 videos yield 5 entries here.
        /// </summary>
        public ObservableCollection<TopicContent> TopicVideoList { get; set; } = new ObservableCollection<TopicContent>();
        public ObservableCollection<TopicContent> TopicArticleList { get; set; } = new ObservableCollection<TopicContent>();

        public string m_UserPromt = "";
        public Color m_UserPromtColor;
        bool m_isRefreshing;

        public VMCourseContents(int InputCourseID)
        {
            m_CourseID = InputCourseID;
        }


        void UpdateCourseTopicList()
        {
            // The three collections are cleared and refilled rather than replaced, so bindings
            // keep observing the same instances; no change is raised for the collection properties
            // themselves.
            CourseTopicList.Clear();
            TopicVideoList.Clear();
            TopicArticleList.Clear();

            foreach (var item in CourseTopicListAll)
            {
                CourseTopicList.Add(item);

                foreach (var video in item.Videos)
                {
                    TopicVideoList.Add(video.ToTopicContents());
                }

                foreach (var article in item.Articles)
                {
                    TopicArticleList.Add(article.ToTopicContents());
                }
            }

            // ShowVideos, ShowArticles, ShowTopics and IsRefreshNeeded are computed from
            // collection counts and raise nothing on their own, so they are announced here after
            // every rebuild.
            NotifyPropertyChanged("ShowVideos");
            NotifyPropertyChanged("ShowArticles");
            NotifyPropertyChanged("ShowTopics");
            NotifyPropertyChanged("IsRefreshNeeded");
            
            UpdateUserPromt();
        }

        public async System.Threading.Tasks.Task RefreshListAsync()
        {
            IsRefreshing = true;
            try
            {
                // Any exception from the fetch or from the flag marking is swallowed below,
                // leaving all lists and the prompt as they were.
                CourseTopicListAll = await WebManager.GetCourseContentAsync(m_CourseID);

                // Each video is matched by VideoID and each article by ArticleExID against locally
                // kept results, and the flag is written onto the fetched object before
                // UpdateCourseTopicList converts it.
                foreach (CourseTopic Topic in CourseTopicListAll)
                {
                    foreach (Video video in Topic.Videos)
                    {
                        video.IsAlreadyDone = ResultManager.IsVideoAlreadyViewed(video.VideoID);
                    }

                    foreach (Article article in Topic.Articles)
                    {
                        article.IsAlreadyDone = ResultManager.IsArticalAlreadyRead(article.ArticleExID);
                    }
                }

                UpdateCourseTopicList();
            }
            catch (Exception)
            {
                
            }
            // Reached after both success and a swallowed failure, so the refresh indicator is
            // cleared either way.
            IsRefreshing = false;
        } 

        public void UpdateUserPromt()
        {
            // Empty and offline gives a red error and returns early; empty and online gives a
            // black notice that topics will be updated; otherwise a black hint to tap a topic.
            if (CourseTopicList.Count == 0)
            {
                if (!CrossConnectivity.Current.IsConnected)
                {
                    ShowMessage(CBResource.SMInternateNotAvailable, true);
                    return;
                } 

                ShowMessage(CBResource.SMTopicsWillUpdated);
            }
            else
            {
                ShowMessage(CBResource.SMTapTopic);
            }
        }

        /// <summary>
        /// Red is used only when bIsError is true; each property setter raises its change only when
        /// the value actually differs.
        /// </summary>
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

        public bool ShowVideos => TopicVideoList.Count > 0;

        public bool ShowArticles => TopicArticleList.Count > 0;

        public bool ShowTopics => CourseTopicList.Count > 0;

        public Object m_SelectedVideo;

        public Object SelectedVideo
        {
            get { return m_SelectedVideo; }
            set
            {
                // The assigned value is ignored: the setter stores null and raises a change, so
                // the getter returns null unless the public field is written directly.
                m_SelectedVideo = null;
                NotifyPropertyChanged("SelectedVideo");
            }
        }

        Command m_RefreshCommand;
        /// <summary>
        /// The command is created on first read and reused afterwards; the refresh task it starts
        /// is not awaited by the command.
        /// </summary>
        public ICommand RefreshCommand => m_RefreshCommand ?? (m_RefreshCommand = new Command(() => RefreshListAsync()));

        public Object m_SelectedArticle;
        public Object SelectedArticle
        {
            get { return m_SelectedArticle; }
            set
            {
                // Same pattern as SelectedVideo: any assignment stores null.
                m_SelectedArticle = null;
                NotifyPropertyChanged("SelectedArticle");
            }
        }

        public Object m_SelectedTopic;
        public Object SelectedTopic
        {
            get { return m_SelectedTopic; }
            set
            {
                // Same pattern as SelectedVideo: any assignment stores null.
                m_SelectedTopic = null;
                NotifyPropertyChanged("SelectedTopic");
            }
        }

        /// <summary>
        /// True only when all three lists are empty, for example before the first successful
        /// refresh or for a course with no content.
        /// </summary>
        public Boolean IsRefreshNeeded => !ShowVideos && !ShowArticles && !ShowTopics;
        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// CallerMemberName fills the name when called without an argument; an empty name raises
        /// nothing.
        /// </summary>
        void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (name != "")
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
