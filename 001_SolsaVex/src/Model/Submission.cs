/*
 * One submission for a class task, holding its comment, file name, URL, date, submitting member
 * and mark.
 */
using System;

namespace SolsaVex.Model
{
    public class Submission
    {
        public int SubmissionID { get; set; }

        public string Comment { get; set; }

        public string FileName { get; set; }

        public string URL { get; set; }

        public DateTime Date { get; set; }

        public string MemberID { get; set; }

        public int Mark { get; set; }

        public int ClassTaskID { get; set; }
    }
}
