/*
 * Tracks which topic of CourseTopicList is current for a one-at-a-time view. Setting CurrentIndex
 * raises changes for both CurrentIndex and CurrentTopic, so a binding to CurrentTopic refreshes
 * whenever the index moves.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using SolsaVex.Model;

namespace SolsaVex.ViewModel
{
    /// <summary>
    /// The topics of one course shown one at a time; CurrentIndex follows the carousel position.
    /// </summary>
    public class VMTopicContentList : INotifyPropertyChanged
    {
        public ObservableCollection<CourseTopic> CourseTopicList { get; set; }

        private int m_iCurrentIndex = 0;
        public int CurrentIndex
        {
            get
            {
                return m_iCurrentIndex;
            }
            set
            {
                if (m_iCurrentIndex != value)
                {
                    m_iCurrentIndex = value;
                    NotifyPropertyChanged("CurrentIndex");
                    // CurrentTopic is derived from the index and has no setter, so its change must
                    // be raised here.
                    NotifyPropertyChanged("CurrentTopic");
                }
            }
        }

        public CourseTopic CurrentTopic
        {
            get
            {
                // Indexes the list directly, so the list must be set and the index must lie inside
                // it; for example, index 2 needs at least 3 topics, or the read throws.
                return CourseTopicList[m_iCurrentIndex];
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (name != "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
