/*
 * Course topics grouped under a title with video and article counts; the list constructor copies
 * the given topics into the group.
 */
using System.Collections.Generic;
using SolsaVex.Model;

namespace SolsaVex.ViewModel.VirtualClass
{
    public class GroupCourseTopic : List<CourseTopic>
    {
        public string GroupTitle { get; set; }
        public int VideoCount { get; set; }
        public int ArticleCount { get; set; }

        public GroupCourseTopic() {}
        public GroupCourseTopic(List<CourseTopic> List) : base(List) { }
    }
}
