/*
 * Lists a topic's content and reacts to taps: the selected item opens in a WebPage along with the
 * group it belongs to, and a separate handler opens multiple-choice practice for the current
 * topic. The view model passed in is the binding source. The course is kept only to supply its
 * name and to build the practice context. Screen views and content selections are reported through
 * AppEvents.
 */
using System;
using System.Linq;
using SolsaVex.Model;
using SolsaVex.QuavoVo;
using SolsaVex.ViewModel;
using Xamarin.Forms;

namespace SolsaVex.View
{
    public partial class TopicContentList : ContentPage
    {
        VMTopicContentList m_ViewModel { get; set; }
        /// <summary>
        /// Stored so both handlers can still reach the course after construction.
        /// </summary>
        Course m_Course { get; set; }

        public TopicContentList(VMTopicContentList ViewModel, Course course)
        {
            InitializeComponent();
            m_Course = course;
            m_ViewModel = ViewModel;
            BindingContext = m_ViewModel;

            AppEvents.Instance.LogScreenviews(nameof(TopicContentList));
        }

        void ContentSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only the first selected item is used, and anything that is not a TopicContent ends
            // the handler without navigating.
            var selectedContent = e.CurrentSelection.FirstOrDefault() as TopicContent;
            if (selectedContent != null)
            {
                if (selectedContent.Type == ContentType.Video)
                {
                    // The whole videos group is passed along with the item's index in it, so the
                    // web page knows the item's neighbours. For example, the third video gives
                    // CurrentIndex 2.
                    var contentGroup = m_ViewModel.CurrentTopic.TopicContentList.Where(x => x.GroupTitle == CBResource.OptionGroupVideos).FirstOrDefault();
                    var vmPage = new VMWebPage() { WebPageURL = selectedContent.URL, Context = ContextID.TopicContent, ContentList = contentGroup, CurrentIndex = contentGroup.IndexOf(selectedContent), CourseName = m_Course.Name };
                    Navigation.PushAsync(new WebPage(vmPage));
                }
                else
                {
                    // Every type other than Video is looked up in the articles group.
                    var contentGroup = m_ViewModel.CurrentTopic.TopicContentList.Where(x => x.GroupTitle == CBResource.OptionGroupArticles).FirstOrDefault();
                    var vmPage = new VMWebPage() { WebPageURL = selectedContent.URL, Context = ContextID.TopicContent, ContentList = contentGroup, CurrentIndex = contentGroup.IndexOf(selectedContent), CourseName = m_Course.Name };
                    Navigation.PushAsync(new WebPage(vmPage));
                }

                // Articles are logged with a "topic : item" label, and all other types are logged
                // under "Video" with the item name alone.
                if (selectedContent.Type == ContentType.Article)
                {
                    AppEvents.Instance.LogSelectContentEvent("Article",
                                                             $"{m_ViewModel.CurrentTopic.Name} : {selectedContent.Name}");
                }
                else
                    AppEvents.Instance.LogSelectContentEvent("Video", selectedContent.Name);
            }
        }

        void PracticeMCQs_Cliecked(object sender, EventArgs e)
        {
            // The practice session is scoped to the course and topic currently shown.
            QBContext context = new QBContext(m_Course, m_ViewModel.CurrentTopic);
            Navigation.PushAsync(new Practice(context) { Title = m_ViewModel.CurrentTopic.Name + " MCQ" });
        }
    }
}
