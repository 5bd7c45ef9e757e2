/*
 * Turns a course topic's videos and articles into titled groups for a grouped list, building them
 * lazily from the two lists. SelectedContent works as a reset: any value written to it is
 * discarded and a change is raised, which lets a two-way bound selection read back null after each
 * pick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace SolsaVex.Model
{
    public class CourseTopic : INotifyPropertyChanged
    {
        public int CourseTopicID { get; set; }
        public int CourseID { get; set; }
        public string Name { get; set; }
        public string ThumbNail { get; set; }
        public List<Video> Videos { get; set; } = new List<Video>();
        public List<Article> Articles { get; set; } = new List<Article>();

        List<TopicContentGroupHeader> m_TopicContentList;
        /// <summary>
        /// Built once on first read, so the items shown stay the same objects that the page
        /// looks up with IndexOf. Empty groups are left out.
        /// </summary>
        public IEnumerable<TopicContentGroupHeader> TopicContentList
        {
            get
            {
                // The cache is filled on first read and never rebuilt, so changes to Videos or
                // Articles after that read are not shown. Example: 2 videos and 0 articles give a
                // single group titled with the videos label.
                if (m_TopicContentList == null)
                {
                    var groups = new List<TopicContentGroupHeader>();
                    var videos = Videos.Select(x => x.ToTopicContents()).ToList();
                    var articles = Articles.Select(x => x.ToTopicContents()).ToList();
                    if (videos.Count > 0)
                    {
                        groups.Add(new TopicContentGroupHeader(videos) { GroupTitle = CBResource.OptionGroupVideos });
                    }
                    if (articles.Count > 0)
                    {
                        groups.Add(new TopicContentGroupHeader(articles) { GroupTitle = CBResource.OptionGroupArticles });
                    }
                    m_TopicContentList = groups;
                }
                return m_TopicContentList;
            }
        }

        object m_SelectedContent = null;
        public object SelectedContent
        {
            get
            {
                return m_SelectedContent;
            }
            set
            {
                // Whatever is assigned is dropped, so the getter always returns null.
                m_SelectedContent = null;
                NotifyPropertyChanged("SelectedContent");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] String name = "")
        {
            if (name != "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
