/*
 * Holds a test's schedule and settings and works out its start and end. ExamDateTime adds
 * ExamTime's hour and minute to ExamDate. EndDateTime adds ExamDuration's hours and minutes to
 * that start. So ExamDate at midnight, ExamTime 09:15 and a 1 h 30 m duration give a test from
 * 09:15 to 10:45.
 */
using System;

namespace SolsaVex.Model
{
    public class Test
    {
        public int TestID { get; set; }

        public string TestTitle { get; set; }

        public int CourseID { get; set; }

        public string CourseName { get; set; }

        public string ExamType { get; set; } = "Normal";

        public DateTime ExamDate { get; set; }

        public DateTime ExamTime { get; set; }

        public TimeSpan ExamDuration { get; set; }

        public string Instructions { get; set; }

        public TimeSpan QuestionTimeout { get; set; }

        public string Password { get; set; }

        public int NumberOfQuestions { get; set; }

        public bool RandomizeQuestions { get; set; }

        public bool RandomizeOptions { get; set; }

        public bool ShowResult { get; set; }
        
        /// <summary>
        /// Days and seconds of ExamDuration are not added, so a duration of 1 day 2 h ends only 2 h
        /// after the start.
        /// </summary>
        public DateTime EndDateTime
        {
            get
            {
                DateTime endDate = ExamDateTime;
                endDate = endDate.AddHours(ExamDuration.Hours);
                endDate = endDate.AddMinutes(ExamDuration.Minutes);
                return endDate;
            }
        }

        public DateTime ExamDateTime
        {
            get
            {
                DateTime examDateTime = ExamDate;
                examDateTime = examDateTime.AddHours(ExamTime.Hour);
                examDateTime = examDateTime.AddMinutes(ExamTime.Minute);
                return examDateTime;
            }
        }
    }
}
