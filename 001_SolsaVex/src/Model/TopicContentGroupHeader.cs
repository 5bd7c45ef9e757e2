using System.Collections.Generic;

namespace SolsaVex.Model
{
    /// <summary>
    /// The videos or the articles of one topic, as a group of the grouped list.
    /// </summary>
    public class TopicContentGroupHeader : List<TopicContent>
    {
        public string GroupTitle { get; set; }

        public TopicContentGroupHeader() { }
        public TopicContentGroupHeader(List<TopicContent> List) : base(List) { }
    }
}
