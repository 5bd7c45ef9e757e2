/*
 * Builds in code the two templates for the page's grouped topic list: a header that shows a
 * group's title over its video and article counts, and a row that shows a plus marker beside each
 * topic's name. Each template makes new views per item, and their bindings read from that item.
 * Styles are found by key, first in the page's own resources and then in the application's.
 */
using SolsaVex.Model;
using SolsaVex.ViewModel.VirtualClass;
using Plugin.Connectivity;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace SolsaVex.View.VirtualClassRoom
{
    public partial class ClassDetails : ContentPage
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var header = new Label
                {
                    Style = FindStyle("LableHeadingColored")
                };

                var formatted = new FormattedString();

                var titleSpan = new Span();
                titleSpan.SetBinding(Span.TextProperty, new Binding(nameof(GroupCourseTopic.GroupTitle), stringFormat: "{0}"));
                formatted.Spans.Add(titleSpan);

                // A literal line break span puts the counts on a second line under the title.
                formatted.Spans.Add(new Span { Text = Environment.NewLine });

                var videoSpan = new Span();
                // The opening parenthesis here and the closing one in the article format wrap both
                // counts together, so VideoCount 3 and ArticleCount 2 show as "(3 Videos, 2
                // Articles)".
                videoSpan.SetBinding(Span.TextProperty, new Binding(nameof(GroupCourseTopic.VideoCount), stringFormat: "({0} Videos"));
                videoSpan.Style = FindStyle("LableSubHeading");
                formatted.Spans.Add(videoSpan);

                var articleSpan = new Span();
                articleSpan.SetBinding(Span.TextProperty, new Binding(nameof(GroupCourseTopic.ArticleCount), stringFormat: ", {0} Articles)"));
                articleSpan.Style = FindStyle("LableSubHeading");
                formatted.Spans.Add(articleSpan);

                header.FormattedText = formatted;
                return header;
            });
        }

        private DataTemplate CreateTopicItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var row = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal
                };

                row.Children.Add(new Label { Text = "+ " });

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(CourseTopic.Name)));
                row.Children.Add(nameLabel);

                return row;
            });
        }

        private Style FindStyle(string key)
        {
            // Page resources win over application resources with the same key; a value that is not
            // a Style fails at the cast.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Style)value;
            return (Style)Application.Current.Resources[key];
        }
    }
}
