/*
 * Shows one course's topics, videos and articles, and opens a detail page for whatever the user
 * picks. The constructor binds a view model keyed by the course ID and starts loading its lists.
 * It also asks the server for question and book counts, then adds toolbar entries based on them.
 * Each selection handler passes the page it opens the whole list plus the chosen index, so that
 * page can move between neighbouring items, and then logs an analytics event. The other handlers
 * open practice, mock-exam, book, contribution and share flows for the same course.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SolsaVex.View.MCQAndExam;
using SolsaVex.ViewModel;
using SolsaVex.Model;
using SolsaVex.AppLogic;
using SolsaVex.QuavoVo;
using System.Linq;
using Xamarin.Essentials;

namespace SolsaVex.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CourseContents : ContentPage
	{
		/// <summary>
		/// Holds the topic, video and article lists that the collection views bind to through
		/// BindingContext.
		/// </summary>
		VMCourseContents ViewModel;
        /// <summary>
        /// Course passed in by the caller; every handler reads its ID and name.
        /// </summary>
        Course m_Course;

        public CourseContents(Course InputCourse)
		{
			InitializeComponent();

            m_Course = InputCourse;

            ViewModel = new VMCourseContents(m_Course.CourseID);
            BindingContext = ViewModel;

            // Async void, so the constructor returns before the lists are filled and the page
            // first appears empty.
            UpdateCourseTopicList();
            // Also async void: toolbar entries appear only after both server counts arrive, which
            // can be after the page is visible.
            ManageToolBarItemAsyc();

            AppEvents.Instance.LogScreenviews("CourseContents");
        }

        async private void UpdateCourseTopicList()
		{
            await ViewModel.RefreshListAsync();
        }

        /// <summary>
        /// Thresholds stack, so 30 questions give only the 25-question exam and 60 give both exam
        /// entries. Entries are added in that order, with Books last when the course has at least
        /// one book.
        /// </summary>
        async void ManageToolBarItemAsyc()
        {
            int Count = await WebManager.GetCountCourseQuestionsAsync(m_Course.CourseID);
            if (Count >= 25)
            {
                ToolbarItems.Add(new ToolbarItem(CBResource.MockExam25, null, Mock25_Cliecked, ToolbarItemOrder.Secondary));
            }
            if (Count >= 50)
            {
                ToolbarItems.Add(new ToolbarItem(CBResource.MockExam50, null, Mock50_Cliecked, ToolbarItemOrder.Secondary));
            }
            if (await WebManager.GetCountCourseBooksAsync(m_Course.CourseID) > 0)
            {
                ToolbarItems.Add(new ToolbarItem(CBResource.TitleBooks, null, Books_Clicked, ToolbarItemOrder.Secondary));
            }
        }
        void VideoSelectionChanged(System.Object sender, SelectionChangedEventArgs e)
        {
            // Uses only the first selected item; anything that is not a TopicContent casts to null
            // and is ignored.
            TopicContent Selection = e.CurrentSelection.FirstOrDefault() as TopicContent;
            if (Selection != null)
            {
                // ContentList is a new list made by ToList, and CurrentIndex is where the
                // selection sits in the source list. For example, picking the third video gives
                // index 2.
                VMWebPage WebPageViewModel = new VMWebPage() {
                    WebPageURL = Selection.URL,
                    Context = ContextID.TopicContent,
                    ContentList = this.ViewModel.TopicVideoList.ToList(),
                    CurrentIndex = this.ViewModel.TopicVideoList.IndexOf(Selection),
                    CourseName = m_Course.Name,
                };
                Navigation.PushAsync(new WebPage(WebPageViewModel));

                // Article events include the course name before the item name, while video events
                // log only the item name.
                if (Selection.Type == ContentType.Article)
                    AppEvents.Instance.LogSelectContentEvent("Article", m_Course.Name + " : " + Selection.Name);
                else
                    AppEvents.Instance.LogSelectContentEvent("Video", Selection.Name);
            }
        }

        void ArticleSelectionChanged(System.Object sender, SelectionChangedEventArgs e)
        {
            TopicContent Selection = e.CurrentSelection.FirstOrDefault() as TopicContent;
            if (Selection != null)
            {
                VMWebPage WebPageViewModel = new VMWebPage() {
                    WebPageURL = Selection.URL,
                    Context = ContextID.TopicContent,
                    ContentList = this.ViewModel.TopicArticleList.ToList(),
                    CurrentIndex = this.ViewModel.TopicArticleList.IndexOf(Selection),
                    CourseName = m_Course.Name,
                };
                Navigation.PushAsync(new WebPage(WebPageViewModel));

                // This branch follows the item's own Type, not which list it came from.
                if (Selection.Type == ContentType.Article)
                    AppEvents.Instance.LogSelectContentEvent("Article", m_Course.Name + " : " + Selection.Name);
                else
                    AppEvents.Instance.LogSelectContentEvent("Video", Selection.Name);
            }
        }
        void TopicSelectionChanged(System.Object sender, SelectionChangedEventArgs e)
        {
            // Selection is cast to CourseTopic; a null result means nothing happens.
            CourseTopic Selection = e.CurrentSelection.FirstOrDefault() as CourseTopic;
            if (Selection != null)
            {
                // The topic page gets the view model's topic list and the index of the chosen
                // topic.
                VMTopicContentList TopicViewModel = new VMTopicContentList() {
                    CourseTopicList = this.ViewModel.CourseTopicList,
                    CurrentIndex = this.ViewModel.CourseTopicList.IndexOf(Selection),
                };
                Navigation.PushAsync(new TopicContentList(TopicViewModel, m_Course) {
                    Title = m_Course.Name + " Topics",
                });
                AppEvents.Instance.LogSelectContentEvent("Course", Selection.Name);
            }
        }

        async void OnShareCourseAsync(object sender, EventArgs e)
        {
            // The share sheet opens only after the link for this course ID has been returned.
            var DynamicLink = await DynamicLinkManager.ShareCourse(m_Course.CourseID);
            await Share.RequestAsync(new ShareTextRequest{
                    Uri = DynamicLink,
                    Subject = String.Format(CBResource.SharingCourseSubject, m_Course.Name),
                    Text = String.Format(CBResource.SharingCourseMessage, m_Course.Name),
                    Title = String.Format(CBResource.SharingCourseTitle, m_Course.Name)
            });
            AppEvents.Instance.LogShareEvent("Course", m_Course.Name);
        }

        void ContributeQuestions_Cliecked(System.Object sender, EventArgs e)
        {
            // Appends the course ID to the server's AddQuestion path as a query parameter.
            string ContributeURL = PlatformD.Instance.GetServerURL() + "/Home/AddQuestion?CourseID=" + m_Course.CourseID.ToString();
            VMWebPage WebPageViewModel = new VMWebPage(){
                WebPageURL = ContributeURL,
                ShowAds = false,
            };

            Navigation.PushAsync(new WebPage(WebPageViewModel));
        }

        void PracticeMCQs_Cliecked(System.Object sender, EventArgs e)
        {
            // A null second argument to QBContext starts practice at course level, not for one
            // topic.
            Navigation.PushAsync(new Practice(new QBContext(m_Course, null))
            {
                Title = m_Course.Name + " MCQ"
            });
        }

        /// <summary>
        /// Only reachable when the course has at least 25 questions, because the toolbar entry is
        /// added only then.
        /// </summary>
        void Mock25_Cliecked()
        {
            Navigation.PushAsync(new ExamStart(new VMExamStart(m_Course, 25))
            {
                Title = m_Course.Name + " Mock Exam"
            });
        }

        void Books_Clicked()
        {
            Navigation.PushAsync(new BookList(m_Course.CourseID) { Title = m_Course.Name + " " + CBResource.TitleBooks });
        }

        /// <summary>
        /// Same as the 25-question exam but with 50; its entry needs a count of at least 50.
        /// </summary>
        void Mock50_Cliecked()
        {
            Navigation.PushAsync(new ExamStart(new VMExamStart(m_Course, 50))
            {
                Title = m_Course.Name + " Mock Exam"
            });
        }
    }
}
