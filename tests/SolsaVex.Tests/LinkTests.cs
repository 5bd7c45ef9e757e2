/*
 * Checks how the app opens records from shared links, push notifications and its alert list, and
 * how a parent's request to link is approved. Most tests drive an in-process phone through
 * PhoneTest, signing in or continuing as guest, and then assert on the printed Screen. One test
 * runs the phone as a separate dotnet process with commands piped in. The parent test and
 * PostParentRequest call the test server over HTTP to see what the app stored there.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using SolsaVex.AppLogic;
using SolsaVex.Services.Authontication;
using Xunit;

namespace SolsaVex.Tests
{
    /// <summary>Shared links, notifications, alerts and a parent's link request.</summary>
    public class LinkTests : PhoneTest
    {
        [Fact]
        public void ALinkSharedFromAJobOpensThatJobAtTheNextStart()
        {
            // A plain start shows the sign-in page, and the guest path reaches the job details
            // page through search.
            Start();
            Run("tap guest");
            Run("tap search job");
            Run("tap search jobs");
            Run("tap Junior .NET Developer");
            Run("tap share");
            // Group 1 takes the run of non-space characters after ", link ". If nothing matches,
            // Value is the empty string and the StartsWith check below fails.
            string link = Regex.Match(Screen, @"share sheet: .*, link (\S+)").Groups[1].Value;
            Assert.StartsWith("//jobhelper-links.example/?link=", link);

            // Restart stops the phone and starts a new one on the same Home folder, so the link
            // argument is the only thing that leads back to the job.
            Restart("--link", link);
            // While a link is pending the guest choice is not offered, so the job opens only after
            // a sign-in.
            Assert.DoesNotContain("Continue as Guest", Screen);
            SignIn();
            Assert.StartsWith("=== Job Details ===", Screen);
            Assert.Contains("Junior .NET Developer", Screen);
        }

        /// <summary>
        /// DashboardEx asks for the notification once per process, so the phone runs as its own
        /// program here, started from the notification, with the commands piped in.
        /// </summary>
        [Fact]
        public void ANotificationOpensItsClassTaskOnce()
        {
            // RunPhoneProgram puts the first screen at index 0 and each command with its screen
            // after it, so screens[1] follows "tap guest" and screens[2] follows "back".
            var screens = RunPhoneProgram(new[] { "--notification", "ClassTask", "102" }, "tap guest", "back");
            Assert.StartsWith("tap guest", screens[1]);
            Assert.Contains("=== Message Details ===", screens[1]);
            Assert.Contains("Assignment 1: Linear equations", screens[1]);
            // Back reaches the dashboard instead of the task again, which shows the notification
            // was used once.
            Assert.StartsWith("back" + Environment.NewLine + "=== SolsaVex === (menu)", screens[2]);
        }

        [Fact]
        public void AlertsListNewestFirstAndATappedAlertOpensItsPage()
        {
            Start();
            // The alerts are stored before the dashboard is entered. The second one is added after
            // the first, so it should be listed above it.
            ResultManager.AddAlert(new AlertRecord { Title = "Results are out", Detail = "See the merit list.", TimeStamp = DateTime.Now, Page = "ExamResult", ItemID = "1" });
            ResultManager.AddAlert(new AlertRecord { Title = "New task in Class 10 Mathematics", Detail = "Assignment 1 is due.", TimeStamp = DateTime.Now, Page = "ClassTask", ItemID = "102" });
            Run("tap guest");
            Run("tap alert list");
            Assert.StartsWith("=== Notifications ===", Screen);
            Assert.True(Screen.IndexOf("New task in Class 10") < Screen.IndexOf("Results are out"));

            // NotificationManager opens only ClassTask and AddParent; other names open nothing.
            Run("tap Results are out");
            // An ExamResult alert leaves the list on screen.
            Assert.StartsWith("=== Notifications ===", Screen);
            Run("tap New task in Class 10");
            Assert.StartsWith("=== Message Details ===", Screen);
            Assert.Contains("Assignment 1: Linear equations", Screen);
        }

        [Fact]
        public void ApprovingAParentsRequestLinksTheParentToThisMember()
        {
            Start();
            // The AddParent alert carries the parent's id in ItemID.
            ResultManager.AddAlert(new AlertRecord { Title = "A parent asks to link", Detail = "Approve to share your progress.", TimeStamp = DateTime.Now, Page = "AddParent", ItemID = "parent-of-ana" });
            SignIn();
            Run("tap alert list");
            Run("tap A parent asks to link");
            Assert.Contains("[Approve]", Screen);
            Run("tap approve");
            Assert.StartsWith("=== Notifications ===", Screen);

            // The server answers an existing pair with its id and a new pair with the next id, so
            // the approved pair has a smaller id than a pair posted after it.
            int later = PostParentRequest("parent-probe", "child-probe");
            // If the approval stored the pair and it got id 7, the probe pair gets 8 and 7 < 8
            // holds. Had nothing been stored, this post would create the pair with id 9, which is
            // larger than 8.
            Assert.True(PostParentRequest("parent-of-ana", B2CAuthService.CurrentUser.UserIdentifier) < later);
        }

        [Theory]
        [InlineData("Exam?1", "=== Exam ID:Arithmetic Weekly Test ===")]
        [InlineData("Course?1", "=== Mathematics Basics Contents ===")]
        [InlineData("Article?501", "(web page: https://en.wikipedia.org/wiki/Arithmetic)")]
        [InlineData("Video?504", "(web page: https://www.youtube.com/watch?v=fNk_zzaMoSs)")]
        [InlineData("ExamResult?1", "/Files/results/computer-fundamentals-midterm-2025.html)")]
        [InlineData("Collage?1", "Deccan Institute of Technology")]
        [InlineData("Tutor?1", "Anita Deshmukh")]
        [InlineData("Institute?1", "BrightPath Coaching Centre")]
        [InlineData("ClassRoom?1", "=== Class 10 Mathematics ===")]
        public void ALinkOpensItsRecordAfterSignIn(string record, string shown)
        {
            // Links take the form host/Type?id. The record opens once the sign-in completes.
            Start("--link", "https://jobhelper.example/" + record);
            SignIn();
            // The first line carries "(menu) [Navigate up]", so the record page sits above the
            // dashboard.
            Assert.Contains(" (menu) [Navigate up]", Screen.Split('\n')[0]);
            Assert.Contains(shown, Screen);
        }

        /// <summary>SettingsManager keeps the referrer in the app's properties (PropRefererID).</summary>
        [Fact]
        public void AReferralLinkKeepsTheReferrerForTheNextSignIn()
        {
            // The referrer is the query text after "Referral?", and it is stored before any
            // sign-in.
            Start("--link", "https://jobhelper.example/Referral?member-42");
            Assert.DoesNotContain("Continue as Guest", Screen);
            Assert.Equal("member-42", Phone.App.Properties["PropRefererID"]);
            SignIn();
            Assert.StartsWith("=== SolsaVex === (menu)", Screen);
            // The sign-in uses the referrer and then resets it to the empty string.
            Assert.Equal("", Phone.App.Properties["PropRefererID"]);
        }

        [Theory]
        [InlineData("Lecture?1")]
        [InlineData("Job")]
        public void ALinkWithAnUnknownTypeOrNoIdOpensNothing(string record)
        {
            // "Lecture" is a type the app does not handle and "Job" has no id, so both leave the
            // app on the dashboard.
            Start("--link", "https://jobhelper.example/" + record);
            SignIn();
            Assert.StartsWith("=== SolsaVex === (menu)", Screen);
        }

        /// <summary>
        /// Posts both ids as multipart fields and blocks on Result. A reply body that is not a
        /// number makes int.Parse throw, which fails the test.
        /// </summary>
        static int PostParentRequest(string parent, string child)
        {
            using var client = new HttpClient();
            var form = new MultipartFormDataContent { { new StringContent(parent), "ParentB2CID" }, { new StringContent(child), "ChildB2CID" } };
            return int.Parse(client.PostAsync(Server.Url + "/api/ParentChildInfoes", form).Result.Content.ReadAsStringAsync().Result);
        }

        /// <summary>
        /// Runs the phone program (stubs/Phone) in its own process on this test's data folder;
        /// returns the first screen, then each command with the screen after it.
        /// </summary>
        string[] RunPhoneProgram(IEnumerable<string> args, params string[] commands)
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            // Phone.dll is loaded from the test's own output folder.
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Phone.dll"));
            foreach (string arg in args)
                start.ArgumentList.Add(arg);
            // The child process gets the test's data folder and the server address through these
            // variables.
            start.Environment["SOLSAVEX_HOME"] = Home;
            start.Environment["SOLSAVEX_SERVER_URL"] = Server.Url;
            using var phone = Process.Start(start);
            // Standard error is read in the background while input is written and output is read,
            // so a full error pipe cannot stall the child.
            var errors = phone.StandardError.ReadToEndAsync();
            foreach (string command in commands)
                phone.StandardInput.WriteLine(command);
            // Closing input ends the command stream, which lets the program exit after the last
            // command.
            phone.StandardInput.Close();
            string output = phone.StandardOutput.ReadToEnd();
            phone.WaitForExit();
            // Any output on standard error fails the test.
            Assert.Equal("", errors.Result);
            // Each screen ends with a newline and the "> " prompt. Output "A\n> tap guest\nB\n>
            // back\nC" splits into "A", "tap guest\nB" and "back\nC".
            return output.Split(Environment.NewLine + "> ");
        }
    }
}
