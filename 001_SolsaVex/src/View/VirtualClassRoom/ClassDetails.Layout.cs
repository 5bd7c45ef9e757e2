/*
 * Builds the class-details page in code as bound controls inside a scroll view, and the image's
 * negative top margin pulls it 100 units up over the 200-unit banner row.
 */
using SolsaVex.ViewModel.VirtualClass;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace SolsaVex.View.VirtualClassRoom
{
    public partial class ClassDetails : ContentPage
    {
        private ActivityIndicator Activity;

        private void InitializeComponent()
        {
            var bannerTitle = new Label
            {
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center
            };
            bannerTitle.SetBinding(Label.TextProperty, "ClassRoomName");
            bannerTitle.Style = GetStaticResource("LableHeading");

            var updatedLabel = new Label
            {
                TextColor = Color.Black
            };
            updatedLabel.SetBinding(Label.TextProperty, new Binding("ModifiedDate", stringFormat: "Updated {0:MMM dd, yyyy}"));
            updatedLabel.Style = GetStaticResource("LableSubHeading");

            var updatedFrame = new Frame
            {
                CornerRadius = 15f,
                Margin = new Thickness(0d),
                Padding = new Thickness(2d),
                HasShadow = false,
                BackgroundColor = Color.WhiteSmoke,
                HorizontalOptions = LayoutOptions.Center,
                Content = updatedLabel
            };

            var bannerStack = new StackLayout();
            bannerStack.Children.Add(bannerTitle);
            bannerStack.Children.Add(updatedFrame);

            var bannerGrid = new Grid
            {
                BackgroundColor = Color.Gray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(bannerGrid, 0);
            bannerGrid.Children.Add(bannerStack);

            var classImage = new Image
            {
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(0d, -100d, 0d, 0d),
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 300d,
                HeightRequest = 200d,
                BackgroundColor = Color.BlueViolet
            };
            Grid.SetRow(classImage, 1);
            classImage.SetBinding(Image.SourceProperty, "ImageURL");

            var descriptionLabel = new Label();
            descriptionLabel.SetBinding(Label.TextProperty, "Description");
            var descriptionFrame = new Frame
            {
                Style = GetStaticResource("FrameStyle"),
                Content = descriptionLabel
            };

            var enrolmentLabel = new Label
            {
                TextColor = Color.Red
            };
            enrolmentLabel.SetBinding(Label.TextProperty, "EnrolmentText");
            enrolmentLabel.Style = GetStaticResource("LableSubHeading");

            var enrolButton = new Button
            {
                Text = Translate("LabelJoinNow")
            };
            enrolButton.SetBinding(VisualElement.IsVisibleProperty, "ShowEnrolment");
            enrolButton.Clicked += OnEnrollClass;
            enrolButton.Style = GetStaticResource("ButtonStyle");

            Activity = new ActivityIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 80d,
                WidthRequest = 40d,
                Color = Color.Black,
                BackgroundColor = Color.Transparent
            };
            Activity.SetBinding(ActivityIndicator.IsRunningProperty, "ShowActivity");
            Activity.SetBinding(VisualElement.IsVisibleProperty, "ShowActivity");
            Activity.SetBinding(VisualElement.IsEnabledProperty, "ShowActivity");

            var whatToExpectLabel = new Label();
            whatToExpectLabel.SetBinding(Label.TextProperty, "WhatToExpect");
            var whatToExpectFrame = new Frame
            {
                Style = GetStaticResource("FrameStyle"),
                Content = whatToExpectLabel
            };
            var whatToExpectExpander = new Xamarin.Forms.Expander();
            whatToExpectExpander.SetBinding(VisualElement.IsVisibleProperty, "ShowWhatToExpect");
            whatToExpectExpander.Style = GetStaticResource("ExpanderStyle");
            whatToExpectExpander.Tapped += TopicsExpander_Tapped;
            whatToExpectExpander.Header = new SolsaVex.View.Controls.ExpanderHeader { Title = Translate("LabelWhatToExpect") };
            whatToExpectExpander.Content = whatToExpectFrame;

            var prerequisitesLabel = new Label();
            prerequisitesLabel.SetBinding(Label.TextProperty, "Prerequisites");
            var prerequisitesFrame = new Frame
            {
                Style = GetStaticResource("FrameStyle"),
                Content = prerequisitesLabel
            };
            var prerequisitesExpander = new Xamarin.Forms.Expander();
            prerequisitesExpander.SetBinding(VisualElement.IsVisibleProperty, "ShowPrerequisites");
            prerequisitesExpander.Style = GetStaticResource("ExpanderStyle");
            prerequisitesExpander.Tapped += TopicsExpander_Tapped;
            prerequisitesExpander.Header = new SolsaVex.View.Controls.ExpanderHeader { Title = Translate("LabelPrerequisites") };
            prerequisitesExpander.Content = prerequisitesFrame;

            var headerTopic = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            headerTopic.SetBinding(Label.TextProperty, "UserPromt");
            headerTopic.SetBinding(VisualElement.IsVisibleProperty, "ExpandHeader");
            headerTopic.SetBinding(Label.TextColorProperty, "UserPromtColor");

            var collectionList = new CollectionView
            {
                IsGrouped = true,
                IsTabStop = false,
                Header = headerTopic,
                GroupHeaderTemplate = CreateGroupHeaderTemplate(),
                ItemTemplate = CreateTopicItemTemplate()
            };
            collectionList.SetBinding(ItemsView.ItemsSourceProperty, "CourseTopicList");

            var refreshView = new RefreshView
            {
                Content = collectionList
            };
            refreshView.SetBinding(VisualElement.IsEnabledProperty, "IsRefreshNeeded");
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");

            var topicsFrame = new Frame
            {
                Style = GetStaticResource("FrameStyle"),
                Content = refreshView
            };
            var topicsExpander = new Xamarin.Forms.Expander();
            topicsExpander.Style = GetStaticResource("ExpanderStyle");
            topicsExpander.Tapped += TopicsExpander_Tapped;
            topicsExpander.Header = new SolsaVex.View.Controls.ExpanderHeader { Title = Translate("LabelCoveredTopics") };
            topicsExpander.Content = topicsFrame;

            var creatorNameLabel = new Label();
            Grid.SetColumnSpan(creatorNameLabel, 2);
            creatorNameLabel.SetBinding(Label.TextProperty, "ClassRoomCreater.CreaterName");
            creatorNameLabel.Style = GetStaticResource("LableHeadingColored");

            var profileEllipse = new Ellipse
            {
                Fill = new SolidColorBrush(Color.FromHex("#8CD0F3")),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50d,
                HeightRequest = 50d
            };
            Grid.SetRow(profileEllipse, 1);

            var courseCountSpan = new Span();
            courseCountSpan.SetBinding(Span.TextProperty, "ClassRoomCreater.TotalCourses");
            courseCountSpan.Style = GetStaticResource("LableSubHeading");
            var courseCountText = new FormattedString();
            courseCountText.Spans.Add(courseCountSpan);
            courseCountText.Spans.Add(new Span { Text = " Courses." });
            var courseCountLabel = new Label
            {
                FormattedText = courseCountText
            };

            var studentCountSpan = new Span();
            studentCountSpan.SetBinding(Span.TextProperty, "ClassRoomCreater.TotalMembers");
            studentCountSpan.Style = GetStaticResource("LableSubHeading");
            var studentCountText = new FormattedString();
            studentCountText.Spans.Add(studentCountSpan);
            studentCountText.Spans.Add(new Span { Text = " Students." });
            var studentCountLabel = new Label
            {
                FormattedText = studentCountText
            };

            var countersStack = new StackLayout();
            Grid.SetRow(countersStack, 1);
            Grid.SetColumn(countersStack, 1);
            countersStack.Children.Add(courseCountLabel);
            countersStack.Children.Add(studentCountLabel);

            var creatorGrid = new Grid();
            creatorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            creatorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            creatorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            creatorGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            creatorGrid.Children.Add(creatorNameLabel);
            creatorGrid.Children.Add(profileEllipse);
            creatorGrid.Children.Add(countersStack);

            var createdByFrame = new Frame
            {
                Style = GetStaticResource("FrameStyle"),
                Content = creatorGrid
            };
            createdByFrame.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleCreatedBy");

            var createdByExpander = new Xamarin.Forms.Expander();
            createdByExpander.Style = GetStaticResource("ExpanderStyle");
            createdByExpander.Tapped += CreatedBy_Tapped;
            createdByExpander.Header = new SolsaVex.View.Controls.ExpanderHeader { Title = Translate("LabelCreatedBy") };
            createdByExpander.Content = createdByFrame;

            var stackBody = new StackLayout
            {
                Margin = new Thickness(5d, 0d, 5d, 0d)
            };
            Grid.SetRow(stackBody, 2);
            stackBody.Children.Add(descriptionFrame);
            stackBody.Children.Add(enrolmentLabel);
            stackBody.Children.Add(enrolButton);
            stackBody.Children.Add(Activity);
            stackBody.Children.Add(whatToExpectExpander);
            stackBody.Children.Add(prerequisitesExpander);
            stackBody.Children.Add(topicsExpander);
            stackBody.Children.Add(createdByExpander);

            var gridBody = new Grid
            {
                RowSpacing = 0d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            gridBody.RowDefinitions.Add(new RowDefinition { Height = new GridLength(200) });
            gridBody.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            gridBody.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            gridBody.Children.Add(bannerGrid);
            gridBody.Children.Add(classImage);
            gridBody.Children.Add(stackBody);

            Content = new ScrollView
            {
                Content = gridBody
            };
        }

        private Style GetStaticResource(string key)
        {
            // Page resources win over application ones; a missing key or a non-Style value gives
            // null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value as Style;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as Style;
            }
            return null;
        }

        private static string Translate(string key)
        {
            return (string)new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
