/*
 * Exercises the classroom features end to end: most tests drive the phone with text commands
 * passed to Run and then check the rendered text in Screen, while a few build view models or call
 * ResultManager directly to check grouping, deadline and sync rules. Assertions made after Restart
 * or a fresh Start check what the app kept on the phone under Home, not what the open page held.
 * Some tests also call the server's web API at Server.Url with HttpClient, as the teacher's side
 * would. Dates are computed from the current clock, so month titles and deadlines are relative to
 * the day the tests run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace SolsaVex.Tests
{
    /// <summary>Virtual classrooms. Each test signs in its own member, as the server keeps joins while it runs.</summary>
    public class ClassroomTests : PhoneTest
    {
        /// <summary>
        /// Screen is split on this, and multi-line expectations are joined with it, so expected
        /// text uses the same line ending as the rendered screen.
        /// </summary>
        static readonly string NL = Environment.NewLine;

        /// <summary>From the dashboard: "+", the room, Join now.</summary>
        void Join(string room)
        {
            Run("tap Add ClassRoom");
            Run("tap " + room);
            Run("tap Join Now");
        }

        /// <summary>
        /// Ordinal search, so culture rules cannot change the match; it is used to compare the
        /// positions of two rows in the list.
        /// </summary>
        int Index(string text) => Screen.IndexOf(text, StringComparison.Ordinal);

        /// <summary>
        /// First throws when no screen line contains the text, so a missing row fails the test here
        /// rather than at the assertion.
        /// </summary>
        string Line(string text) => Screen.Split(NL).First(x => x.Contains(text));

        [Fact]
        public void MyClassroomsAreTheMembersRoomsFromTheServerMostRecentlyUsedFirst()
        {
            StartSignedIn("Mira Das");
            Join("Coding for Beginners");
            Run("tap Navigate up");
            Run("tap Navigate up");
            Join("Spoken English Club");
            Restart();
            // The "| " prefix matches list rows only; Spoken English Club was joined last, so it
            // must be listed above Coding for Beginners after the restart.
            Assert.True(Index("| Spoken English Club") < Index("| Coding for Beginners"), Screen);
            // Opening a room makes it the most recently used, so the order flips back.
            Run("tap Coding for Beginners");
            Run("tap Navigate up");
            Assert.True(Index("| Coding for Beginners") < Index("| Spoken English Club"), Screen);

            // Another member on this phone: the sync drops the rooms that are not his, and brings hers back.
            Run("menu");
            Run("tap log out");
            Run("tap sign in");
            Run("answer Ravi Kumar");
            Assert.DoesNotContain("Coding for Beginners", Screen);
            Run("menu");
            Run("tap log out");
            Run("tap sign in");
            Run("answer Mira Das");
            Assert.Contains("| Coding for Beginners", Screen);
            Assert.Contains("| Spoken English Club", Screen);
        }

        [Fact]
        public void DiscoverShowsCategoriesRecentRoomsSearchResultsAndShowAll()
        {
            StartSignedIn("Lena Roy");
            Run("tap Add ClassRoom");
            Assert.Contains("## Trending  <Show all>", Screen);
            Assert.Contains("## NewInMarcket  <Show all>", Screen);
            Assert.Contains("## Free  <Show all>", Screen);
            // RecentlyViewed only appears once a room has been opened, so a new member starts
            // without it.
            Assert.DoesNotContain("## RecentlyViewed", Screen);

            Run("tap Spoken English Club");
            Run("tap Join Now");
            Run("tap Navigate up");
            Run("tap Navigate up");
            Run("tap Add ClassRoom");
            Assert.Contains("## RecentlyViewed" + NL + "- (image: https://picsum.photos/seed/solsavex-room3/600/300) | Spoken English Club", Screen);

            Run("type 1 math");
            Run("tap Search");
            // Only one room matches "math", and the Result section lists just that room.
            Assert.Contains("1 classrooms found for \"math\"", Screen);
            Assert.Contains("## Result" + NL + "- (image: https://picsum.photos/seed/solsavex-room1/600/300) | Class 10 Mathematics", Screen);
            Run("tap Show all");
            Assert.StartsWith("=== Trending Class Rooms ===", Screen);
            Assert.Contains("| Spoken English Club", Screen);
            // No trending room matches "zz", so the list is replaced by the prompt that rooms will
            // be updated.
            Run("search zz");
            Assert.Contains(CBResource.SMClassRoomWillUpdated, Screen);

            // A guest on the same phone does not see the member's rooms.
            Run("tap Navigate up");
            Run("tap Navigate up");
            Run("menu");
            Run("tap log out");
            Run("tap guest");
            Run("tap Add ClassRoom");
            Assert.Contains("## Trending", Screen);
            Assert.DoesNotContain("## RecentlyViewed", Screen);
        }

        [Fact]
        public void DetailsShowTheRoomTopicsPerCourseAndTheCreator()
        {
            Start();
            Run("tap guest");
            Run("tap Add ClassRoom");
            Run("tap Physics Foundation");
            Assert.Contains("Free foundation course on motion, with the mathematics it needs.", Screen);
            // A guest may read the details, but joining needs a signed-in member, so the Join
            // button is replaced by a sign-in hint.
            Assert.Contains("Sign in to join this classroom.", Screen);
            Assert.DoesNotContain("[Join Now]", Screen);
            Run("tap What to expect");
            Assert.Contains("Notes, videos and practice questions.", Screen);
            Run("tap Prerequisites");
            Assert.Contains("Class 8 mathematics.", Screen);
            Run("tap Covered topics");
            // Each course heading is followed by its video and article counts and then by its
            // topics, one list row per topic.
            Assert.Contains("## Physics: Motion" + NL + "(2 Videos, 2 Articles)" + NL + "- +   Kinematics" + NL + "- +   Newton's laws", Screen);
            Assert.Contains("## Mathematics Basics" + NL + "(2 Videos, 4 Articles)", Screen);
            Run("tap Created by");
            Assert.Contains("Sunrise Academy", Screen);
            // The student count is matched loosely because other tests join rooms on the same
            // running server and raise it.
            Assert.Matches(@"2 Courses\.  \d+ Students\.", Screen);
        }

        [Fact]
        public void JoiningEnrolsInAnOpenRoomWaitsInAnOrganisationsRoomAndTheStatusIsLookedUpOnOpening()
        {
            StartSignedIn("Noor Ali");
            Join("Data Science Bootcamp");
            // This room needs approval, so joining leaves only the Details tab with a waiting
            // message, whereas the open room in 328 gets Messages and Subject as well.
            Assert.Contains("tabs: [Details]*", Screen);
            Assert.Contains("Your request to join this classroom is waiting for approval.", Screen);
            Assert.DoesNotContain("[Join Now]", Screen);
            Run("tap Navigate up");
            Run("tap Navigate up");
            Join("Spoken English Club");
            Assert.Contains("tabs: [Messages] [Subject]* [Details]", Screen);

            // After a restart the join status is not carried over from the earlier page; opening
            // each room must look it up again and show the same tabs.
            Restart();
            Run("tap Spoken English Club");
            Assert.Contains("tabs: [Messages] [Subject]* [Details]", Screen);
            Run("tap Navigate up");
            Run("tap Data Science Bootcamp");
            Assert.Contains("tabs: [Details]*", Screen);
            Assert.Contains("waiting for approval", Screen);
            Assert.DoesNotContain("[Join Now]", Screen);
        }

        [Fact]
        public void ASharedClassroomLinkOpensThatClassroom()
        {
            Start();
            Run("tap guest");
            Run("tap Add ClassRoom");
            Run("tap Spoken English Club");
            Run("tap Share ClassRoom");
            Assert.Contains("share sheet: title \"Share Spoken English Club\"", Screen);
            // The link is read from the share sheet line that the Share stub prints; the check on
            // the next line requires the escaped page name and room id in it.
            string link = Regex.Match(Screen, @"share sheet: .*, link (\S+)").Groups[1].Value;
            Assert.Contains("ClassRoom%3F3", link);

            // The app is restarted with the link as a start argument; after signing in, the first
            // page must be that room rather than the dashboard.
            Restart("--link", link);
            Run("tap sign in");
            Run("answer Ivy Chen");
            Assert.StartsWith("=== Spoken English Club ===", Screen);
        }

        [Fact]
        public void MessagesAreGroupedByMonthWithReadMarksLinksAndAttachments()
        {
            StartSignedIn("Ana Costa");
            Join("Coding for Beginners");
            Assert.Contains("tabs: [Messages]* [Subject] [Details]", Screen);
            // Groups are titled by month, so a message from three days ago is under "This Month"
            // unless the month has just begun.
            Assert.Contains("## " + MonthTitle(DateTime.Today.AddDays(-3)) + NL + "- T  Teacher", Screen);
            Run("tap Exercise: binary converter");
            Run("tap View Attachments");
            Run("tap binary-exercise.txt");
            // An attachment opens its server file through the launcher, not inside the app.
            Assert.Contains("opened: " + Server.Url + "/Files/attachments/binary-exercise.txt", Screen);
            Run("tap Navigate up");
            Run("tap Install Python");
            Run("tap https://www.python.org/downloads/");
            // A link in a message opens as a web page inside the app, unlike the attachment above.
            Assert.Contains("(web page: https://www.python.org/downloads/)", Screen);

            // Read marks must survive a restart: the two messages opened above show a check mark,
            // and the quiz that was never opened does not.
            Restart();
            Run("tap Coding for Beginners");
            Assert.EndsWith("(check mark)", Line("Exercise: binary converter"));
            Assert.EndsWith("(check mark)", Line("Install Python"));
            Assert.DoesNotContain("(check mark)", Line("Quiz: number systems"));
        }

        [Fact]
        public void AnUploadedSubmissionShowsWithItsDateThenItsMarkAndClosesAtTheDeadline()
        {
            StartSignedIn("Ben Okoro");
            Join("Coding for Beginners");
            Run("tap Exercise: binary converter");
            Assert.Contains("Marks : 0/25", Screen);
            // The deadline is shown before an Upload button because nothing has been submitted
            // yet.
            Assert.Contains("11:59 PM" + NL + "[Upload]", Screen);
            string file = Path.Combine(Home, "binary.py");

            // A file that cannot be read (it is not there yet) is reported, not dropped.
            Run("tap Upload");
            Run("answer " + file);
            // A file that cannot be read is reported with the same dialog text that is used when
            // the server cannot be reached.
            Assert.Contains("--- dialog ---" + NL + "Sorry" + NL + CBResource.ServerNotReachable, Screen);
            Run("answer OK");
            File.WriteAllText(file, "print(bin(200), hex(200))\n");
            Run("tap Upload");
            Run("answer " + file);
            // The uploaded file is listed with today's date in month-day-year form.
            Assert.Contains($"<binary.py  {DateTime.Now:MMMM dd, yyyy}", Screen);
            Run("tap binary.py");
            // Tapping the file opens its server URL; downloading it must give back exactly the
            // text that was written.
            string url = Regex.Match(Screen, @"opened: (\S+)").Groups[1].Value;
            using var client = new HttpClient();
            Assert.Equal("print(bin(200), hex(200))\n", client.GetStringAsync(url).Result);

            // The teacher marks it on the website; the app shows the mark when the task opens again.
            string id = Regex.Match(url, @"/Files/submissions/(\d+)/").Groups[1].Value;
            // Sets the mark to 22 with a remark, as the teacher would on the website.
            Assert.True(client.PostAsync($"{Server.Url}/api/Submissions/{id}/Mark?p1=22&p2=Well%20done", null).Result.IsSuccessStatusCode);
            Run("tap Navigate up");
            Run("tap Exercise: binary converter");
            Assert.Contains("Marks : 22/25", Screen);
            Assert.Contains("<binary.py", Screen);

            Run("tap Navigate up");
            Run("tap Quiz: number systems");
            // This quiz's deadline is already past, so Upload is disabled and the deadline message
            // is shown.
            Assert.Contains("[Upload] (disabled)", Screen);
            Assert.Contains("The submission deadline has passed.", Screen);
        }

        [Fact]
        public void SubjectsListTheRoomsCoursesAndOpenTheirContents()
        {
            StartSignedIn("Omar Shah");
            Join("Physics Foundation");
            Assert.Contains("tabs: [Messages] [Subject]* [Details]", Screen);
            // Each course row shows the course name and its description separated by " | ".
            Assert.Contains("- Physics: Motion | Kinematics and Newton's laws of motion.", Screen);
            Run("tap Mathematics Basics");
            Assert.StartsWith("=== Mathematics Basics Contents ===", Screen);
        }

        [Fact]
        public void SyncDropsRoomsTheServerOmitsAddsNewOnesAndKeepsStoredAccessTimes()
        {
            Start();
            // Rooms are stored on the phone without the UI; marking them as accessed gives each a
            // stored access time.
            ResultManager.MarkClassRoomAccessed(new ClassRoom { ClassRoomID = 1, Name = "Class 10 Mathematics" });
            ResultManager.MarkClassRoomAccessed(new ClassRoom { ClassRoomID = 2, Name = "Coding for Beginners" });
            DateTime kept = ResultManager.GetClassRooms().Single(x => x.ClassRoomID == 2).LastAccessTime;
            DateTime before = DateTime.Now;

            // The server list has room 2 without a name plus a new room 3, so room 1 must be
            // dropped, room 2 must keep its stored name and time, and room 3 must get the current
            // time.
            ResultManager.SyncClassRoomsToDB(new[] { new ClassRoom { ClassRoomID = 2 }, new ClassRoom { ClassRoomID = 3, Name = "Spoken English Club" } });

            var rooms = ResultManager.GetClassRooms().ToDictionary(x => x.ClassRoomID);
            Assert.Equal(new[] { 2, 3 }, rooms.Keys.OrderBy(x => x));
            Assert.Equal(kept, rooms[2].LastAccessTime);
            Assert.Equal("Coding for Beginners", rooms[2].Name);
            Assert.InRange(rooms[3].LastAccessTime, before, DateTime.Now);
        }

        /// <summary>WebManager reads the server address once per process, so the offline start is a phone program of its own.</summary>
        [Fact]
        public void MyClassroomsSurviveAStartWhileTheServerIsUnreachable()
        {
            StartSignedIn("Tara Singh");
            Join("Coding for Beginners");
            Phone.Stop();

            // Port 0 asks for any free port; the listener is stopped at once, so connections to
            // that address are refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string deadUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Phone.dll runs as a separate process that shares Home with the test but is given the
            // unreachable server address.
            var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Phone.dll"));
            start.Environment["SOLSAVEX_HOME"] = Home;
            start.Environment["SOLSAVEX_SERVER_URL"] = deadUrl;
            using (var phone = Process.Start(start))
            {
                // Closing its input leaves the program with no commands, so it can finish;
                // ReadToEnd returns once it closes its output.
                phone.StandardInput.Close();
                string offline = phone.StandardOutput.ReadToEnd();
                phone.WaitForExit();
                Assert.Contains("The server cannot be reached", offline);
                Assert.Contains("| Coding for Beginners", offline);
            }

            // Back in-process with the normal server, the room stored before the offline start is
            // still listed.
            Start();
            Assert.Contains("| Coding for Beginners", Screen);
        }

        /// <summary>
        /// For example, with today in March, a date in February gives "February", and any date
        /// whose month is March gives "This Month".
        /// </summary>
        static string MonthTitle(DateTime date) => date.Month == DateTime.Today.Month ? "This Month" : date.ToString("MMMM");

        [Fact]
        public void TasksAreGroupedByMonthInOrderOfFirstAppearance()
        {
            Start();
            DateTime thisMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            // Tasks for room 2 with none loaded yet give an empty list and the prompt that tasks
            // will be updated.
            var list = new VMClassTaskList(2);
            list.UpdateClassTaskList();
            Assert.Empty(list.ClassTaskList);
            Assert.Equal(CBResource.SMClassTaskWillUpdated, list.UserPromt);

            // Tasks 1 and 3 fall this month, 2 and 5 one month back, and 4 two months back; groups
            // follow the month each task first appears in, and tasks keep their list order within
            // a group, so 1 stays ahead of 3 even though 3 is the earlier date.
            list.ClassTaskListALL = new System.Collections.ObjectModel.ObservableCollection<ClassTask>(new[]
            {
                new ClassTask { ClassTaskID = 1, Date = thisMonth.AddDays(2) },
                new ClassTask { ClassTaskID = 2, Date = thisMonth.AddMonths(-1) },
                new ClassTask { ClassTaskID = 3, Date = thisMonth },
                new ClassTask { ClassTaskID = 4, Date = thisMonth.AddMonths(-2) },
                new ClassTask { ClassTaskID = 5, Date = thisMonth.AddMonths(-1).AddDays(5) }
            });
            list.UpdateClassTaskList();

            Assert.Equal(new[] { "This Month", thisMonth.AddMonths(-1).ToString("MMMM"), thisMonth.AddMonths(-2).ToString("MMMM") },
                list.ClassTaskList.Select(x => x.GroupTitle));
            Assert.Equal(new[] { "1 3", "2 5", "4" }, list.ClassTaskList.Select(x => string.Join(" ", x.Select(t => t.ClassTaskID))));
            Assert.Equal(CBResource.SMTapClassTask, list.UserPromt);
        }

        /// <summary>
        /// A deadline one day ahead allows upload, hides the message and shows the date in black;
        /// one day past blocks upload, shows the message and turns the date red.
        /// </summary>
        [Theory]
        [InlineData(1, true, false, "Black")]
        [InlineData(-1, false, true, "Red")]
        public void TheDeadlineOpensUploadUntilItPassesThenShowsTheMessageInRed(int days, bool canUpload, bool showMessage, string color)
        {
            Start();
            var detail = new VMClassTaskDetail(new ClassTask { NeedSubmission = true, SubmissionDeadline = DateTime.Now.AddDays(days), Mark = 10 });
            Assert.Equal(canUpload, detail.IsSubmissionDeadLine);
            Assert.Equal(showMessage, detail.EnabledLable);
            Assert.Equal(color == "Red" ? Color.Red : Color.Black, detail.Datecolor);
        }

        [Fact]
        public void ATaskTheServerHasNoSubmissionForShowsTheWaitMessage()
        {
            Start();
            // With Submission set to null, UpdateSubmission must report no submission and show the
            // prompt that the task will be updated.
            var detail = new VMClassTaskDetail(new ClassTask { NeedSubmission = true, SubmissionDeadline = DateTime.Now.AddDays(1) }) { Submission = null };
            detail.UpdateSubmission();
            Assert.False(detail.SubmissionPresent);
            Assert.Equal(CBResource.SMClassTaskWillUpdated, detail.UserPromt);
        }
    }
}
