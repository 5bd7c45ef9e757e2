/*
 * Describes a job posting and derives display text from it: a company-and-location line and the
 * list of ways to apply. Both are rebuilt on each read from whichever contact fields are filled
 * in. JobID is the SQLite primary key.
 */
using System;
using System.Collections.Generic;
using SQLite;

namespace SolsaVex.Model
{
    /// <summary>
    /// A job posting from the server; saved jobs are stored as rows of the "Job" table.
    /// </summary>
    public class Job
    {
        [PrimaryKey]
        public int JobID { get; set; }
        public string CompanyName { get; set; }
        public string Location { get; set; }
        public string Position { get; set; }
        public int ExpirienceNeeded { get; set; }
        public string SkillSetRequired { get; set; }
        public string JobDescription { get; set; }
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string ApplicationLink { get; set; }
        public bool IsInternship { get; set; }
        public DateTime Time { get; set; }

        public string CompanyAndLocation
        {
            get
            {
                // Example: CompanyName "A" with Location "" gives "A"; with Location "B" it gives
                // "A, B".
                if (String.IsNullOrEmpty(Location))
                    return CompanyName;
                return CompanyName + ", " + Location;
            }
        }

        /// <summary>
        /// Email, then online form, then call; only the contacts that are set are offered.
        /// </summary>
        public string[] ApplyOptions
        {
            get
            {
                // A new array is built on each read; with no email, link or phone the result is
                // empty, not null.
                List<string> ApplyOptionsTemp = new List<string>();

                if (!String.IsNullOrEmpty(Email))
                {
                    ApplyOptionsTemp.Add(CBResource.JobOptionEmail);
                }

                if (!String.IsNullOrEmpty(ApplicationLink))
                {
                    ApplyOptionsTemp.Add(CBResource.JobOptionOnlineForm);
                }

                if (!String.IsNullOrEmpty(PhoneNumber))
                {
                    ApplyOptionsTemp.Add(CBResource.JobOptionCall);
                }

                return ApplyOptionsTemp.ToArray();
            }
        }
    }
}
