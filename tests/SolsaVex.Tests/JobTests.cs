/*
 * Exercises job search as a guest: recommended jobs driven by the profile, All Jobs filters, job
 * details, saving and unsaving, the apply routes (e-mail with or without a resume, a web link, a
 * phone call), sharing and posting a job. Listed reduces the screen to the positions of the lines
 * that start with "- ", top to bottom, and most assertions compare that array with an expected
 * list. Tests that need a profile go through the edit page with GuestWithProfile, and the rest
 * start from OpenJobSearch. Saved jobs are also read and written through ResultManager, and
 * Restart shows that they persist.
 */
using System;
using System.IO;
using System.Linq;
using SolsaVex.AppLogic;
using SolsaVex.Model;
using Xunit;

namespace SolsaVex.Tests
{
    /// <summary>Recommended and filtered jobs, details, saving, applying, sharing, posting.</summary>
    public class JobTests : PhoneTest
    {
        /// <summary>
        /// The All Jobs tab's order with no filter. Filter results and Clear Filter are both
        /// checked against this order.
        /// </summary>
        static readonly string[] s_AllJobs =
        {
            "Marketing Intern", "Junior .NET Developer", "Machine Learning Intern", "Data Analyst",
            "Mathematics Content Writer", "Xamarin Mobile Developer", "Software Engineering Intern", "Senior Java Developer"
        };

        /// <summary>The positions of the listed jobs, top to bottom.</summary>
        string[] Listed() => Screen.Split('\n').Where(l => l.StartsWith("- "))
            .Select(l => l.Split(" | ")[1].Replace("Position:", "").Trim()).ToArray();

        /// <summary>Opens the job tabs as a guest with an untouched profile.</summary>
        void OpenJobSearch()
        {
            Start();
            Run("tap guest");
            Run("swipe");
            Run("tap Search Jobs");
            // A guest with an untouched profile starts on Recommended, and the asterisk marks the
            // selected tab.
            Assert.Contains("tabs: [Recommended]* [All Jobs] [Saved Jobs]", Screen);
        }

        /// <summary>Edits the profile on its page as an employee; Home then shows the jobs page.</summary>
        void GuestWithProfile(string skills, string address, int years, string resume = null)
        {
            Start();
            Run("tap guest");
            Run("menu");
            Run("tap My Profile");
            Run("tap Edit");
            // The name, address, role, skills and years are typed into fields 1, 2, 4, 6 and 7 of
            // the edit page.
            Run("type 1 Asha Rao");
            Run("type 2 " + address);
            Run("type 4 Employee");
            Run("type 6 " + skills);
            Run("type 7 " + years);
            if (resume != null)
            {
                // The upload prompt is answered with the resume's path.
                Run("tap Upload Resume");
                Run("answer " + resume);
            }
            // Update saves the profile, and the menu then returns to Home so job search can be
            // opened.
            Run("tap Update");
            Run("menu");
            Run("tap Home");
            Run("tap Search Jobs");
        }

        [Fact]
        public void RecommendedJobsFollowTheProfileSkillsLocationAndExperience()
        {
            // Python in Bengaluru with 1 year matches only the Machine Learning Intern, and a
            // profile that has skills gets no update snack bar.
            GuestWithProfile("Python", "Bengaluru", 1);
            Assert.Contains("tabs: [Recommended]* [All Jobs] [Saved Jobs]", Screen);
            Assert.Equal(new[] { "Machine Learning Intern" }, Listed());
            Assert.DoesNotContain("snack bar", Screen);
        }

        [Fact]
        public void RecommendedJobsWithoutAMatchShowTheStayTunedPrompt()
        {
            // No job matches Rust in Pune with 3 years, so the list is empty and the prompt shows.
            GuestWithProfile("Rust", "Pune", 3);
            Assert.Empty(Listed());
            Assert.Contains("No jobs match your profile yet.", Screen);
        }

        [Fact]
        public void WithoutSkillsTheRecommendedTabOffersToUpdateTheProfile()
        {
            OpenJobSearch();
            // With no skills the Recommended tab offers Update, which opens the profile page.
            Assert.Contains("snack bar: Update profile [Update]", Screen);
            Run("tap Update");
            Assert.StartsWith("=== User Profile ===", Screen);
        }

        /// <summary>
        /// Each case runs its ;-separated commands on the filter page. For example, typing python
        /// into field 1 leaves two jobs, and toggle 4 comes before field 5, 6 or 7 is used.
        /// </summary>
        [Theory]
        [InlineData("type 1 python", "Machine Learning Intern;Data Analyst")]
        [InlineData("type 2 Chennai", "Senior Java Developer")]
        [InlineData("type 3 1", "Marketing Intern;Junior .NET Developer;Machine Learning Intern;Mathematics Content Writer;Software Engineering Intern")]
        [InlineData("toggle 4;type 5 developer", "Junior .NET Developer;Xamarin Mobile Developer;Senior Java Developer")]
        [InlineData("toggle 4;type 6 nimbus", "Junior .NET Developer;Software Engineering Intern")]
        [InlineData("toggle 4;toggle 7", "Marketing Intern;Machine Learning Intern;Software Engineering Intern")]
        public void EachFilterFieldNarrowsAllJobsAndClearRestoresThem(string commands, string expected)
        {
            OpenJobSearch();
            Run("tap All Jobs");
            Assert.Equal(s_AllJobs, Listed());
            Run("tap Filter");
            Assert.StartsWith("=== Job Filters ===", Screen);
            foreach (string command in commands.Split(';'))
                Run(command);
            Run("tap Apply");
            // Apply returns to the All Jobs tab, and the filtered jobs keep their unfiltered
            // order.
            Assert.Contains("tabs: [Recommended] [All Jobs]* [Saved Jobs]", Screen);
            Assert.Equal(expected.Split(';'), Listed());
            Run("tap Clear Filter");
            Assert.Equal(s_AllJobs, Listed());
        }

        [Fact]
        public void TappingAJobShowsItsDetails()
        {
            OpenJobSearch();
            Run("tap All Jobs");
            Run("tap Data Analyst");
            Assert.StartsWith("=== Job Details ===", Screen);
            // StarBorder.xml marks an unsaved job. Saving replaces it with Star.xml.
            Assert.Contains("Kestrel Analytics, Bengaluru, Karnataka, India  [StarBorder.xml]", Screen);
            Assert.Contains(": Data Analyst", Screen);
            Assert.Contains(": Python, SQL, Excel, Power BI", Screen);
            Assert.Contains("Turn retail sales data into weekly dashboards", Screen);
            Assert.Contains("[Apply]  [Share]", Screen);
        }

        [Fact]
        public void TheStarSavesTheJobAndUnsavesIt()
        {
            OpenJobSearch();
            Run("tap All Jobs");
            Run("tap Data Analyst");
            Run("tap StarBorder");
            Assert.Contains("[Star.xml]", Screen);
            Assert.Contains("toast: Job saved.", Screen);
            Run("tap Navigate up");
            Run("tap Saved Jobs");
            // The saved job shows on Saved Jobs and opens with the filled star. Tapping the star
            // unsaves it, and the emptied tab shows its prompt.
            Assert.Equal(new[] { "Data Analyst" }, Listed());
            Run("tap Data Analyst");
            Assert.Contains("[Star.xml]", Screen);
            Run("tap Star.xml");
            Assert.Contains("[StarBorder.xml]", Screen);
            Assert.Contains("toast: Job removed from your saved jobs.", Screen);
            Run("tap Navigate up");
            Assert.Empty(Listed());
            Assert.Contains("You have no saved jobs yet.", Screen);
        }

        [Fact]
        public void SavingAJobAgainKeepsOneSavedCopy()
        {
            OpenJobSearch();
            Run("tap All Jobs");
            Run("tap Data Analyst");
            Run("tap StarBorder");
            Run("tap Star.xml");
            Run("tap StarBorder");
            Run("tap Navigate up");
            Run("tap Data Analyst");
            Assert.Contains("[Star.xml]", Screen);
            var saved = ResultManager.GetFevoriteJob().Single();
            // Save, unsave and save again leaves a single saved copy. AddFavoriteJob returns false
            // for a job that is already saved.
            Assert.False(ResultManager.AddFavoriteJob(saved));
            Run("tap Navigate up");
            Run("tap Saved Jobs");
            Assert.Equal(new[] { "Data Analyst" }, Listed());
        }

        [Fact]
        public void SavedJobsListNewestFirstAndRemoveOneThenAllSurvivesARestart()
        {
            OpenJobSearch();
            Run("tap All Jobs");
            foreach (string job in new[] { "Senior Java Developer", "Marketing Intern", "Data Analyst" })
            {
                Run("tap " + job);
                Run("tap StarBorder");
                Run("tap Navigate up");
            }
            Run("tap Saved Jobs");
            // Saved in the order Senior Java, Marketing, Data Analyst, the jobs list as Marketing,
            // Data Analyst, Senior Java. Unsave job removes the first listed job, Marketing
            // Intern.
            Assert.Equal(new[] { "Marketing Intern", "Data Analyst", "Senior Java Developer" }, Listed());
            Run("tap Unsave job");
            Assert.Contains("toast: Job removed from your saved jobs.", Screen);
            Assert.Equal(new[] { "Data Analyst", "Senior Java Developer" }, Listed());

            // After a restart the two remaining jobs are still saved. Remove All empties the tab,
            // and a second restart shows that it stays empty.
            Restart();
            OpenJobSearchAgain();
            Run("tap Saved Jobs");
            Assert.Equal(new[] { "Data Analyst", "Senior Java Developer" }, Listed());
            Run("tap Remove All");
            Assert.Empty(Listed());
            Assert.Contains("You have no saved jobs yet.", Screen);

            Restart();
            OpenJobSearchAgain();
            Run("tap Saved Jobs");
            Assert.Empty(Listed());
        }

        /// <summary>
        /// Follows the same path as OpenJobSearch without calling Start, for use after Restart.
        /// </summary>
        void OpenJobSearchAgain()
        {
            Run("tap guest");
            Run("swipe");
            Run("tap Search Jobs");
        }

        /// <summary>
        /// A job with one contact goes straight to that route with no sheet. With several contacts
        /// the sheet lists Email, Apply online and Call in that order, followed by Cancel. Cancel
        /// leaves the details page with no device action.
        /// </summary>
        [Theory]
        [InlineData("Data Analyst", null, null, "Send application")]
        [InlineData("Marketing Intern", null, null, "(web page: https://greenleaffoods.example/internships/marketing)")]
        [InlineData("Senior Java Developer", null, null, "call: +91 44 5550 3300")]
        [InlineData("Software Engineering Intern", "[Email] [Call] [Cancel]", "Call", "call: +91 20 5550 1002")]
        [InlineData("Mathematics Content Writer", "[Email] [Apply online] [Cancel]", "Apply online", "(web page: https://lumenedtech.example/join)")]
        [InlineData("Junior .NET Developer", "[Email] [Apply online] [Call] [Cancel]", "Cancel", "[Apply]  [Share]")]
        public void ApplyOffersTheJobsContactsAndTakesASingleOneDirectly(string job, string sheet, string choice, string expected)
        {
            OpenJobSearch();
            Run("tap All Jobs");
            Run("tap " + job);
            Run("tap Apply");
            if (sheet != null)
            {
                Assert.Contains("How would you like to apply?" + Environment.NewLine + "choices: " + sheet, Screen);
                Run("answer " + choice);
            }
            Assert.Contains(expected, Screen);
            // No apply sheet may remain on the screen after the choice is made.
            Assert.DoesNotContain("--- dialog ---" + Environment.NewLine + "How would", Screen);
            if (choice == "Cancel")
                Assert.DoesNotContain("--- device ---", Screen);
        }

        [Theory]
        [InlineData("", "", "", "")]
        [InlineData("a@b.example", "", "", "Email")]
        [InlineData("", "https://x.example", "+91 1", "Apply online;Call")]
        [InlineData("a@b.example", "https://x.example", "+91 1", "Email;Apply online;Call")]
        public void ApplyOptionsFollowTheContactsThatAreSet(string email, string link, string phone, string expected)
        {
            var job = new Job { Email = email, ApplicationLink = link, PhoneNumber = phone };
            // Options follow Email, ApplicationLink and PhoneNumber in that order, and an empty
            // string counts as not set, so all-empty contacts give no options.
            Assert.Equal(expected.Split(';', StringSplitOptions.RemoveEmptyEntries), job.ApplyOptions);
        }

        [Fact]
        public void EmailApplicationAttachesTheUploadedResume()
        {
            // The resume is written under Home and uploaded, and the e-mail attaches the file of
            // the same name under Home/files.
            string resume = Path.Combine(Home, "Asha-Rao-CV.pdf");
            File.WriteAllText(resume, "resume");
            GuestWithProfile("SQL", "Pune", 1, resume);
            Run("tap All Jobs");
            Run("tap Data Analyst");
            Run("tap Apply");
            Assert.DoesNotContain("--- dialog ---", Screen);
            // Data Analyst has only an e-mail contact, so no sheet appears. The mail is addressed
            // to that contact, its subject names the position, and the body is signed with the
            // profile's name.
            Assert.Contains("e-mail: to jobs@kestrelanalytics.example, subject \"Application for the position of Data Analyst\"", Screen);
            Assert.Contains("Please find my resume attached.", Screen);
            Assert.Contains("Best regards," + Environment.NewLine + "Asha Rao", Screen);
            // The body ends with the server's AddJob address, followed by the attachment.
            Assert.Contains(Server.Url + "/Home/AddJob\", attachment " + Path.Combine(Home, "files", "Asha-Rao-CV.pdf"), Screen);
        }

        [Theory]
        [InlineData("Skip")]
        [InlineData("OK")]
        public void WithoutAResumeTheEmailApplicationAsksFirst(string answer)
        {
            OpenJobSearch();
            Run("tap All Jobs");
            Run("tap Data Analyst");
            Run("tap Apply");
            // Without a resume the e-mail route asks first. OK opens the edit page and sends
            // nothing, while Skip sends the mail without an attachment or the resume line.
            Assert.Contains("You have not uploaded a resume yet.", Screen);
            Run("answer " + answer);
            if (answer == "OK")
            {
                Assert.StartsWith("=== Edit Profile ===", Screen);
                Assert.DoesNotContain("e-mail:", Screen);
                return;
            }
            Assert.Contains("e-mail: to jobs@kestrelanalytics.example", Screen);
            Assert.DoesNotContain("attachment", Screen);
            Assert.DoesNotContain("resume attached", Screen);
        }

        [Fact]
        public void ShareSendsTheJobLinkAndTextsToTheShareSheet()
        {
            OpenJobSearch();
            Run("tap All Jobs");
            Run("tap Data Analyst");
            Run("tap Share");
            Assert.Contains("share sheet: title \"Share job\", subject \"Job opening at Kestrel Analytics\", "
                + "text \"Kestrel Analytics is hiring a Data Analyst. Skills: Python, SQL, Excel, Power BI.", Screen);
            // The job link is escaped and is followed by further query parameters, hence the
            // trailing &.
            Assert.Contains("link=" + Uri.EscapeDataString("https://jobhelper.example/Job?2") + "&", Screen);
        }

        [Fact]
        public void PostAJobOpensTheServersJobForm()
        {
            Start();
            Run("tap guest");
            Run("swipe");
            Run("tap Post a Job");
            // Posting a job opens the server's AddJob page.
            Assert.Contains("(web page: " + Server.Url + "/Home/AddJob)", Screen);
        }
    }
}
