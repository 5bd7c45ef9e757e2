/*
 * Drives a page that shows one web item at a time from ContentList, with previous and next
 * stepping. CurrentIndex is the single cursor. Its setter recomputes both navigation flags, GoNext
 * and GoPrevious move it and load the item's URL into WebPageURL, and the CurrentItem properties
 * read the entry it points to. StartTime is reset on each move, so CanMarkDone and GetResultLog
 * measure time spent on the current item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using SolsaVex.AppLogic;

namespace SolsaVex.ViewModel
{
    public class VMWebPage : INotifyPropertyChanged
    {
        private string m_WebPageURL = "";
        public bool ShowAds { get; set; }
        public ContextID Context { get; set; }
        public List<SolsaVex.Model.TopicContent> ContentList { get; set; }
        /// <summary>
        /// Sets the flag on the current entry in place. CurrentIndex must point inside ContentList.
        /// </summary>
        public void MarkDone()
        {
            ContentList[m_iCurrentIndex].IsAlreadyDone = true;
        }
        /// <summary>
        /// Like the other CurrentItem properties, this indexes ContentList directly, so it is valid
        /// only once CurrentIndex is at 0 or above.
        /// </summary>
        public int CurrentItemID
        {
            get
            {
                return ContentList [m_iCurrentIndex].TopicContentID;
            }
        }
        public string CurrentItemName
        {
            get
            {
                return ContentList[m_iCurrentIndex].Name;
            }
        }
        public string CourseName { get; set; } = "";
        public Model.ContentType CurrentItemType
        {
            get
            {
                return ContentList[m_iCurrentIndex].Type;
            }
        }

        private DateTime StartTime { get; set; } = DateTime.Now;

        /// <summary>
        /// -1 means nothing is shown yet; the first GoNext moves to 0 and loads the first URL.
        /// </summary>
        private int m_iCurrentIndex = -1;
        /// <summary>
        /// Gives the last valid index, e.g. three items give 2. A null list gives 0.
        /// </summary>
        private int MaxIndex
        {
            get
            {
                if (ContentList != null)
                {
                    return ContentList.Count - 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        public string WebPageURL
        {
            get
            {
                return m_WebPageURL;
            }
            set
            {
                if (m_WebPageURL != value)
                {
                    m_WebPageURL = value;
                    NotifyPropertyChanged("WebPageURL");
                }
            }
        }

        private int m_ExamResultID = 0;

        public int ExamResultID
        {
            get
            {
                return m_ExamResultID;
            }
            set
            {
                if (m_ExamResultID != value)
                {
                    m_ExamResultID = value;
                    NotifyPropertyChanged("ExamResultID");
                }
            }
        }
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
                    // For three items, index 0 disables previous and enables next, index 2 does
                    // the reverse, and index 1 enables both.
                    IsPreviousPossible = (m_iCurrentIndex == 0) ? false : true;
                    IsNextPossible = (m_iCurrentIndex == MaxIndex) ? false : true;
                }
            }
        }

        private bool m_bNextPossible = false;
        public  bool IsNextPossible
        {
            get
            {
                return m_bNextPossible;
            }
            set
            {
                if(m_bNextPossible != value)
                {
                    m_bNextPossible = value;
                    NotifyPropertyChanged("IsNextPossible");
                }
            }
        }
        private bool m_bPreviousPossible = false;
        public bool IsPreviousPossible
        {
            get
            {
                return m_bPreviousPossible;
            }
            set
            {
                if (m_bPreviousPossible != value)
                {
                    m_bPreviousPossible = value;
                    NotifyPropertyChanged("IsPreviousPossible");
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {
            if (name != "")
            {
                PropertyChanged?.Invoke(this,
                    new System.ComponentModel.PropertyChangedEventArgs(name));
            }
        }

        public void GoNext()
        {
            // Stops at the last item. At -1 with a non-empty list, this steps to the first item.
            if (CurrentIndex < ContentList.Count-1)
            {
                CurrentIndex++;
                WebPageURL = ContentList [CurrentIndex].URL;
                StartTime = DateTime.Now;
            }
        }
        public void GoPrevious()
        {
            if (CurrentIndex > 0)
            {
                CurrentIndex--;
                WebPageURL = ContentList [CurrentIndex].URL;
                StartTime = DateTime.Now;
            }
        }
        public bool ShowShare
        {
            get
            {
                // Share shows for any context other than the enum's default value.
                return ((Context == default(ContextID)) ? false : true);
            }
        }
        public bool ShowNextPrevious
        {
            get
            {
                // The buttons hide when MaxIndex is 0, meaning a single item or no list.
                return (MaxIndex == 0) ? false : true;
            }
        }
        /// <summary>
        /// True only in the TopicContent context and after more than 3 minutes on the current item.
        /// For example, 2.5 minutes since the last move gives false.
        /// </summary>
        public bool CanMarkDone()
        {
            if (Context != ContextID.TopicContent)
            {
                return false;
            }
            else
            {
                DateTime closeTime = DateTime.Now;
                TimeSpan ts = closeTime.Subtract (StartTime);
                return ((ts.TotalMinutes > 3) ? true : false);
            }
        }
        /// <summary>
        /// Returns an empty string unless CanMarkDone holds. Articles use the article template and
        /// every other type uses the video one. The item name, course, start time and close time
        /// are passed as format arguments in that order.
        /// </summary>
        public string GetResultLog()
        {
            string sLogMsg = "";
            if (CanMarkDone ())
            {
                string sLogMsgOutLine = CBResource.VideoLog;
                if (CurrentItemType == Model.ContentType.Article)
                {
                    sLogMsgOutLine = CBResource.ArticleLog;
                }
                DateTime closeTime = DateTime.Now;
                sLogMsg = String.Format (sLogMsgOutLine, CurrentItemName, CourseName, StartTime, closeTime.ToString());
            }
            return sLogMsg;
        }
    }
}
