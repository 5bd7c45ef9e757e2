/*
 * Holds one classroom message with its submission details and attachments. Only IsAlreadyRead
 * raises PropertyChanged; the other properties raise no change event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SolsaVex.Model
{
    /// <summary>
    /// A message posted in a classroom. IsAlreadyRead is set on the device after the list is
    /// shown, so it raises PropertyChanged.
    /// </summary>
    public class ClassTask : INotifyPropertyChanged
    {
        public int ClassTaskID { get; set; }
        public int ClassRoomID { get; set; }
        public string Subject { get; set; }
        public DateTime Date { get; set; }
        public string Description { get; set; }
        public string URL { get; set; }
        public bool NeedSubmission { get; set; }
        public List<Attachment> Attachments { get; set; } = new List<Attachment>();
        public DateTime SubmissionDeadline { get; set; }
        public int Mark { get; set; }

        /// <summary>
        /// A null Attachments list gives null here, and null &gt; 0 is false, so the property
        /// reports false instead of throwing.
        /// </summary>
        public bool IsAttachmentPresent
        {
            get
            {
                return Attachments?.Count > 0;
            }
        }

        bool m_bIsAlreadyRead;
        public bool IsAlreadyRead
        {
            get
            {
                return m_bIsAlreadyRead;
            }
            set
            {
                // Notifies only on a real change, so setting the same value twice sends one
                // notification.
                if (m_bIsAlreadyRead != value)
                {
                    m_bIsAlreadyRead = value;
                    NotifyPropertyChanged("IsAlreadyRead");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the caller's name when none is passed; an empty name raises
        /// nothing.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] String name = "")
        {
            if (name != "")
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
