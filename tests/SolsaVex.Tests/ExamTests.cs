/*
 * Covers exams from start to finish: the exam list and its search, password and scheduled starts,
 * taking an exam to its result page, history, sharing, and published results, all driven by Run
 * commands and checked against the screen text. Posted reads back the TestResult the server kept,
 * so the marks, pass or fail, and the audit of leaving the exam can be checked. Q and Take build
 * questions and push an exam page directly, which lets tests cover the question timeout and the
 * exam deadline without a seeded exam. Several checks strip \r from the screen first, because the
 * expected text is written with \n.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.Services.Authontication;
using SolsaVex.View;
using SolsaVex.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace SolsaVex.Tests
{
    public class ExamTests : PhoneTest
    {
        /// <summary>
        /// The caller must already be on a page that has the Exams tab. The exam is then picked by
        /// its list line.
        /// </summary>
        void OpenExam(int id)
        {
            Run("tap Exams");
            Run("tap Exam ID: " + id);
        }

        /// <summary>
        /// The TestResult the server keeps for this exam and member: it keeps the first post per
        /// (TestID, StudentID) and answers a repeated post with it.
        /// </summary>
        static JsonElement Posted(int testId, string studentId)
        {
            // The JSON is UTF-8 encoded, then Base64, then URL-escaped into p1. Because the server
            // keeps the first post, this repeat gets back the app's earlier result rather than
            // storing these -1 marks.
            string json = JsonSerializer.Serialize(new { TestID = testId, StudentID = studentId, Marks = -1 });
            using var client = new HttpClient();
            // .Result blocks until the server answers, and a failed request throws and fails the
            // test.
            string reply = client.GetStringAsync(Server.Url + "/api/TestResult?p1=" + Uri.EscapeDataString(Convert.ToBase64String(Encoding.UTF8.GetBytes(json)))).Result;
            return JsonDocument.Parse(reply).RootElement;
        }

        /// <summary>The field numbers of the shown question's options that are (or are not) in its key, from the seed.</summary>
        List<string> Options(bool inKey)
        {
            var lines = Screen.Split(Environment.NewLine);
            var q = SeedQuestions.First(x => lines.Contains(x.GetProperty("QuestionText").GetString()));
            // Works like the course tests' version, but \d+ also matches field numbers above 9,
            // and the result is built into a list so it can be enumerated more than once.
            return "ABCD".Where(o => q.GetProperty("IsOption" + o).GetBoolean() == inKey)
                .Select(o => Regex.Match(Screen, @"\((\d+)\) checkbox: \w+  " + Regex.Escape(q.GetProperty("Option" + o).GetString()) + "\r?$", RegexOptions.Multiline).Groups[1].Value)
                .ToList();
        }

        /// <summary>
        /// Builds a question with options a to d, where the key and the picks are letter strings.
        /// For example, Q("x", "AB", "A") has a key of A and B with only A picked.
        /// </summary>
        static Question Q(string text, string key, string picks = "")
        {
            var q = new Question { QuestionText = text, OptionA = "a", OptionB = "b", OptionC = "c", OptionD = "d" };
            q.IsOptionA = key.Contains('A'); q.IsOptionB = key.Contains('B'); q.IsOptionC = key.Contains('C'); q.IsOptionD = key.Contains('D');
            q.IsTogleA = picks.Contains('A'); q.IsTogleB = picks.Contains('B'); q.IsTogleC = picks.Contains('C'); q.IsTogleD = picks.Contains('D');
            return q;
        }

        [Fact]
        public void TheExamListIsSearchedByIdOrNameAndAGuestIsAskedToSignIn()
        {
            Start();
            Run("tap guest");
            Run("tap Exams");
            Assert.Contains("- Exam ID: 1 | Mathematics Basics Arithmetic Weekly Test", Screen);
            Assert.Contains("- Exam ID: 6 | Mathematics Basics Percentages Quiz", Screen);
            Run("search sp");
            // The name search ignores case, since "sp" finds Speed. "search 3" finds exam 3, and
            // an empty search brings back all six.
            Assert.Equal(new[] { "- Exam ID: 4 | Mathematics Basics Speed Maths Challenge" }, Screen.Split(Environment.NewLine).Where(l => l.StartsWith("- ")));
            Run("search 3");
            Assert.Equal(new[] { "- Exam ID: 3 | English Grammar Grammar Olympiad Qualifier" }, Screen.Split(Environment.NewLine).Where(l => l.StartsWith("- ")));
            Run("search");
            Assert.Equal(6, Screen.Split(Environment.NewLine).Count(l => l.StartsWith("- Exam ID: ")));
            Run("tap Exam ID: 2");
            // A guest who opens an exam gets the sign-in prompt instead of the exam.
            Assert.Contains("Please sign in with your account to take exams.", Screen);
        }

        [Fact]
        public void APasswordExamIsTakenToItsResultWhichIsKeptAndSent()
        {
            string id = StartSignedIn("Exam Taker");
            OpenExam(3);
            // The intro shows the course, the title, a question count of 8 and a 20-minute
            // duration.
            Assert.Contains("English Grammar\nGrammar Olympiad Qualifier\n8\n", Screen.Replace("\r", ""));
            Assert.Contains("00:20:00\nEnter the password your teacher gave you to start.", Screen.Replace("\r", ""));
            // The password check is case-sensitive: the capitalized form is rejected and the
            // lower-case form starts the exam.
            Run("type 1 Grammar2026");
            Run("tap Start");
            Assert.Contains("The exam password is not correct.", Screen);
            Run("answer OK");
            Run("type 1 grammar2026");
            Run("tap Start");
            Assert.Contains("In 'The quick fox jumps', which word is a verb?", Screen);
            Assert.DoesNotContain("[Previous]", Screen);
            // Questions 1 to 4 are answered by field number and question 5 is skipped. Previous
            // then returns to question 5, the past-tense question, which is skipped on the way to
            // question 8.
            foreach (var field in new[] { "4", "4", "1", "3" })
            {
                Run("toggle " + field);
                Run("tap Next");
            }
            Run("tap Skip");
            Run("tap Previous");
            Assert.Contains("Choose the past tense of 'go'.", Screen);
            Run("tap Skip");
            Run("tap Skip");
            Run("tap Skip");
            Run("toggle 4");
            Run("tap Finish");
            // Finishing with skipped questions asks first. Yes returns to the first skipped
            // question, the past-tense one, and No goes to the result.
            Run("answer Yes");
            Assert.Contains("Choose the past tense of 'go'.", Screen);
            Run("tap Skip");
            Run("tap Skip");
            Run("tap Skip");
            Run("tap Finish");
            Run("answer No");
            Assert.StartsWith("=== Exam Result ===", Screen);
            Assert.Contains("Pass", Screen);
            // Five answered, four right and one wrong, out of eight. Accuracy is correct over
            // total, 4/8 = 50%, which is a pass.
            Assert.Contains("Accuracy   50%\nAttempted   5/8\nCorrect   4/8\nWrong   1/8", Screen.Replace("\r", ""));
            Run("tap Done");
            Run("tap History");
            Assert.Contains("- Exam Score: 4 / 8\nSubject: English Grammar", Screen.Replace("\r", ""));
            // The same result was posted for this member, with marks of 4, a pass, and an audit
            // that records no leaving.
            var posted = Posted(3, id);
            Assert.Equal(4, posted.GetProperty("Marks").GetInt32());
            Assert.Equal("Pass", posted.GetProperty("Result").GetString());
            Assert.Equal("All Good", posted.GetProperty("Audit").GetString());
        }

        [Fact]
        public void SharingAnExamPutsItsLinkAndTextsOnTheShareSheet()
        {
            StartSignedIn("Exam Sharer");
            OpenExam(2);
            Run("tap Share");
            Assert.Contains("share sheet: title \"Share exam\", subject \"SolsaVex exam 2\", text \"Take the exam \"Computer Fundamentals Midterm\" on SolsaVex:\", link //jobhelper-links.example/?link="
                + Uri.EscapeDataString("https://jobhelper.example/Exam?2"), Screen);
            // Each share is also written to events.log as a tab-separated line giving the kind and
            // the id.
            Assert.Contains("LogShareEvent\tExam\t2", File.ReadAllText(Path.Combine(Home, "events.log")));
        }

        [Fact]
        public void PublishedResultsAreFilteredByTitleClearedAndOpened()
        {
            Start();
            Run("tap guest");
            Run("tap Exams");
            Run("swipe");
            // The swiped-to tab lists three published results. The title filter ignores case, and
            // Clear Filter brings all three back.
            Assert.Equal(3, Screen.Split(Environment.NewLine).Count(l => l.StartsWith("- ")));
            Run("tap Filter");
            Run("type 1 grammar");
            Run("tap Apply");
            Assert.Equal(new[] { "- Grammar Olympiad 2025 - Winners | Winners of the state-level grammar olympiad." }, Screen.Split(Environment.NewLine).Where(l => l.StartsWith("- ")));
            Run("tap Clear Filter");
            Assert.Equal(3, Screen.Split(Environment.NewLine).Count(l => l.StartsWith("- ")));
            Run("tap Grammar Olympiad");
            Assert.Contains($"(web page: {Server.Url}/Files/results/grammar-olympiad-2025.html)", Screen);
        }

        [Fact]
        public void SharingAResultFromItsPagePutsTheResultLinkOnTheShareSheet()
        {
            Start();
            Run("tap guest");
            Run("tap Exams");
            Run("swipe");
            Run("tap Merit list");
            Run("tap Share");
            Assert.Contains("share sheet: title \"My exam result\", subject \"My exam result\", text \"Check out my exam result on SolsaVex:\", link //jobhelper-links.example/?link="
                + Uri.EscapeDataString("https://jobhelper.example/ExamResult?1"), Screen);
            Assert.Contains("LogShareEvent\tExamResult\t1", File.ReadAllText(Path.Combine(Home, "events.log")));
        }

        [Fact]
        public void HistoryListsTheResultsNewestFirstAndDeletesOneAfterTheConfirm()
        {
            Start();
            // Two results are stored before the guest opens History, and the one added later is
            // listed first.
            ResultManager.AddResult(new ResultRecord { ResultLog = "Practice Score: 3 / 5\nSubject: English Grammar" });
            ResultManager.AddResult(new ResultRecord { ResultLog = "Video watched: Gates\nSubject: Computer Fundamentals" });
            Run("tap guest");
            Run("tap History");
            Assert.True(Screen.IndexOf("Video watched: Gates") < Screen.IndexOf("Practice Score: 3 / 5"));
            Run("tap Practice Score");
            // Cancel keeps the record. Only Delete removes it, both from the screen and from
            // storage.
            Run("answer Cancel");
            Assert.Contains("Practice Score: 3 / 5", Screen);
            Run("tap Practice Score");
            Run("answer Delete");
            Assert.DoesNotContain("Practice Score", Screen);
            Assert.Equal("Video watched: Gates\nSubject: Computer Fundamentals", ResultManager.GetResults().Single().ResultLog);
        }

        [Fact]
        public void AQuestionCountsOnlyWhenItsPicksMatchTheKeyExactly()
        {
            var exam = new VMExam(new Test { TestID = 1 })
            {
                // Worked score: AB against AB and D against D match exactly (2). A against AB and
                // CD against C are wrong, and the unanswered question makes IsQuestionsSkipped
                // true.
                m_ExamQuestions = new List<Question> { Q("both", "AB", "AB"), Q("one of two", "AB", "A"), Q("one too many", "C", "CD"), Q("single", "D", "D"), Q("none", "A") }
            };
            Assert.Equal(2, exam.Score);
            Assert.True(exam.IsQuestionsSkipped);
        }

        [Theory]
        [InlineData(4, "Pass", "Accuracy   40%")]
        [InlineData(3, "Fail", "Accuracy   30%")]
        public void AnExamIsPassedFromFortyPercent(int correct, string result, string accuracy)
        {
            string id = StartSignedIn("Pass Mark " + correct);
            OpenExam(1);
            Run("tap Start");
            // Exam 1 has ten questions. The first `correct` of them get every key option and the
            // rest get one non-key option, so 4 gives 40% and passes while 3 gives 30% and fails.
            for (int i = 1; i <= 10; i++)
            {
                foreach (var field in i <= correct ? Options(true) : Options(false).Take(1))
                    Run("toggle " + field);
                Run(i < 10 ? "tap Next" : "tap Finish");
            }
            Assert.Contains("Test Report\n" + result + "\n" + accuracy, Screen.Replace("\r", ""));
            var posted = Posted(1, id);
            Assert.Equal(result, posted.GetProperty("Result").GetString());
            // The posted record agrees with the screen on both the result and the marks.
            Assert.Equal(correct, posted.GetProperty("Marks").GetInt32());
        }

        [Theory]
        [InlineData(0, "Total Exit Count: 1 | More than five Seconds Exit Count: 0 | Total Exit Time: 00:00:00")]
        [InlineData(5, "Total Exit Count: 1 | More than five Seconds Exit Count: 1 | Total Exit Time: 00:00:05")]
        public void LeavingTheExamIsAudited(int seconds, string audit)
        {
            string id = StartSignedIn("Audit " + seconds);
            OpenExam(3);
            Run("type 1 grammar2026");
            Run("tap Start");
            // The phone sleeps for the given seconds plus 200 ms, so the 5-second case goes past
            // five seconds. In both cases one leave is counted, and the total is shown in whole
            // seconds.
            Run("sleep");
            Thread.Sleep(seconds * 1000 + 200);
            Run("resume");
            // The skips reach question 8 of 8, which is answered, and the exam is finished without
            // reviewing the skipped questions.
            for (int i = 1; i < 8; i++)
                Run("tap Skip");
            Run("toggle 4");
            Run("tap Finish");
            Run("answer No");
            Assert.Equal(audit, Posted(3, id).GetProperty("Audit").GetString());
        }

        [Theory]
        [InlineData(2, "The exam is open until", true)]
        [InlineData(5, "The exam starts at", false)]
        [InlineData(6, "This exam is over.", false)]
        public void AScheduledExamStartsOnlyInsideItsWindow(int exam, string status, bool startable)
        {
            StartSignedIn("Window " + exam);
            OpenExam(exam);
            // Exam 2 is open now, exam 5 has not started and exam 6 is over. Only the open exam
            // shows Start.
            Assert.Contains(status, Screen);
            Assert.Equal(startable, Screen.Contains("[Start]"));
        }

        [Fact]
        public void TheExamWindowTakesTheDateWithTheHourAndMinuteAndAddsTheDurationsHoursAndMinutes()
        {
            var test = new Test { ExamDate = new DateTime(2026, 3, 1), ExamTime = new DateTime(2000, 1, 1, 9, 30, 45), ExamDuration = new TimeSpan(1, 45, 30) };
            // ExamDateTime takes the day from ExamDate and only the hour and minute from ExamTime,
            // dropping the 45 seconds. EndDateTime adds the duration's 1 h 45 min and drops its 30
            // seconds, so 9:30 becomes 11:15.
            Assert.Equal(new DateTime(2026, 3, 1, 9, 30, 0), test.ExamDateTime);
            Assert.Equal(new DateTime(2026, 3, 1, 11, 15, 0), test.EndDateTime);
        }

        /// <summary>Opens the exam page on these questions, as ExamStart's Start does.</summary>
        void Take(Test test, params Question[] questions)
        {
            var exam = new VMExam(test) { m_ExamQuestions = questions.ToList() };
            // The push is queued to the main thread, onto the flyout Detail's navigation stack.
            Device.BeginInvokeOnMainThread(() => ((FlyoutPage)Application.Current.MainPage).Detail.Navigation.PushAsync(new Exam(exam)));
            Run("show");
        }

        [Fact]
        public void TheQuestionTimeoutMovesOnAndTheTimerStopsWithTheExam()
        {
            StartSignedIn("Timer Test");
            Take(new Test { TestID = 4, CourseName = "Speed", QuestionTimeout = TimeSpan.FromSeconds(2), ShowResult = true }, Q("First question", "A"), Q("Second question", "B"));
            // A two-second question timeout shows as a 00:02 countdown, and the page offers no
            // Skip.
            Assert.Contains("00:02\nFirst question", Screen.Replace("\r", ""));
            Assert.DoesNotContain("[Skip]", Screen);
            // After 2.2 s the first question has timed out unanswered and the second is shown.
            // Toggling field 2 answers it correctly, so the result is 1 of 2 correct.
            Thread.Sleep(2200);
            Run("show");
            Assert.Contains("Second question", Screen);
            Run("toggle 2");
            Run("tap Finish");
            Assert.Contains("Correct   1/2", Screen);
            // Waiting past another timeout after Finish still leaves only one stored result, so
            // nothing more happens once the exam has ended.
            Thread.Sleep(2200);
            Run("show");
            Assert.Single(ResultManager.GetResults());
        }

        [Theory]
        [InlineData(5)]
        [InlineData(0)]
        public void AScheduledExamWarnsInItsLastFiveMinutesAndFinishesAtItsEnd(int minutesLeft)
        {
            StartSignedIn("Deadline " + minutesLeft);
            // The exam started now and lasts minutesLeft minutes, so both cases are already inside
            // the last five minutes and show the warning. With 0 minutes the end has already
            // passed, and the exam finishes to its result page.
            Take(new Test { TestID = 2, ExamType = "Scheduled", ExamDate = DateTime.Today, ExamTime = DateTime.Now, ExamDuration = TimeSpan.FromMinutes(minutesLeft) }, Q("Only question", "A"));
            Thread.Sleep(1200);
            Run("show");
            Assert.Contains("toast: Harry up! Last 5 minutes remaining.", Screen);
            Assert.Equal(minutesLeft == 0, Screen.StartsWith("=== Exam Result ==="));
        }
    }
}
