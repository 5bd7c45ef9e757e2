using ImageCircle.Forms.Plugin.Abstractions;
using SolsaVex.ViewModel.VirtualClass;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading;

namespace SolsaVex.View.VirtualClassRoom
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClassDetails : ContentPage
    {
        /// <summary>
        /// Builds the page in code; bindings resolve against the VMClassDetails context, and
        /// Activity overlays the list in one grid cell.
        /// </summary>
        private void InitializeComponent()
        {
            var classImage = new CircleImage
            {
                HeightRequest = 80,
                WidthRequest = 80,
                Aspect = Aspect.AspectFill
            };
            classImage.SetBinding(Image.SourceProperty, nameof(VMClassDetails.ImageURL));

            var classNameLabel = new Label { FontAttributes = FontAttributes.Bold };
            classNameLabel.SetBinding(Label.TextProperty, nameof(VMClassDetails.ClassRoomName));

            var modifiedDateLabel = new Label();
            modifiedDateLabel.SetBinding(Label.TextProperty, nameof(VMClassDetails.ModifiedDate));

            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, nameof(VMClassDetails.Description));

            var enrolmentLabel = new Label();
            enrolmentLabel.SetBinding(Label.TextProperty, nameof(VMClassDetails.EnrolmentText));
            enrolmentLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(VMClassDetails.ShowEnrolment));

            var whatToExpectLabel = new Label();
            whatToExpectLabel.SetBinding(Label.TextProperty, nameof(VMClassDetails.WhatToExpect));
            whatToExpectLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(VMClassDetails.ShowWhatToExpect));

            var prerequisitesLabel = new Label();
            prerequisitesLabel.SetBinding(Label.TextProperty, nameof(VMClassDetails.Prerequisites));
            prerequisitesLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(VMClassDetails.ShowPrerequisites));

            var creatorNameLabel = new Label();
            creatorNameLabel.SetBinding(Label.TextProperty, "ClassRoomCreater.CreaterName");

            var totalCoursesLabel = new Label();
            totalCoursesLabel.SetBinding(Label.TextProperty, "ClassRoomCreater.TotalCourses");

            var totalMembersLabel = new Label();
            totalMembersLabel.SetBinding(Label.TextProperty, "ClassRoomCreater.TotalMembers");

            var creatorLayout = new StackLayout
            {
                Children = { creatorNameLabel, totalCoursesLabel, totalMembersLabel }
            };
            creatorLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(VMClassDetails.IsVisibleCreatedBy));

            var detailsLayout = new StackLayout
            {
                Children = { descriptionLabel, enrolmentLabel, whatToExpectLabel, prerequisitesLabel, creatorLayout }
            };
            detailsLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(VMClassDetails.ExpandHeader));

            var userPromptLabel = new Label();
            userPromptLabel.SetBinding(Label.TextProperty, nameof(VMClassDetails.UserPromt));
            userPromptLabel.SetBinding(Label.TextColorProperty, nameof(VMClassDetails.UserPromtColor));

            var headerLayout = new StackLayout
            {
                Padding = new Thickness(10),
                Children = { classImage, classNameLabel, modifiedDateLabel, detailsLayout, userPromptLabel }
            };

            var topicList = new ListView
            {
                IsGroupingEnabled = true,
                HasUnevenRows = true,
                Header = headerLayout
            };
            topicList.SetBinding(ListView.IsPullToRefreshEnabledProperty, nameof(VMClassDetails.IsRefreshNeeded));
            topicList.SetBinding(ListView.IsRefreshingProperty, nameof(VMClassDetails.IsRefreshing));
            topicList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(VMClassDetails.CourseTopicList));

            Activity = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Activity.SetBinding(ActivityIndicator.IsRunningProperty, nameof(VMClassDetails.ShowActivity));
            Activity.SetBinding(VisualElement.IsVisibleProperty, nameof(VMClassDetails.ShowActivity));
            Activity.SetBinding(VisualElement.IsEnabledProperty, nameof(VMClassDetails.ShowActivity));

            var rootGrid = new Grid();
            rootGrid.Children.Add(topicList);
            rootGrid.Children.Add(Activity);

            Content = rootGrid;
        }
    }
}
