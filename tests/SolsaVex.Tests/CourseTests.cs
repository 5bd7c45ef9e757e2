/*
 * Drives the app through course screens with text commands and checks the rendered screen text,
 * and also tests the course models and view models on their own. The helpers read the screen: Line
 * picks one rendered line, Shown matches the screen against a seeded question, and Options turns
 * that question's key into checkbox field numbers that toggle commands can use. Viewed and
 * NextQuestionComes use reflection to set private state, a page's start time and the practice's
 * pending next-question task, so tests can cover elapsed viewing time and network outcomes without
 * waiting. Results stored through ResultManager are read back to check what a session logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using SolsaVex.AppLogic;
using SolsaVex.Model;
using SolsaVex.ViewModel;
using Xamarin.Forms;
using Xunit;

namespace SolsaVex.Tests
{
    /// <summary>
    /// Tests that use Run and Screen start the phone through OpenCourse first. The tests near the
    /// end build Question, TopicContent, QBContext or VMWebPage objects directly and never touch
    /// the screen.
    /// </summary>
    public class CourseTests : PhoneTest
    {
        /// <summary>Opens a shared course link and signs in, as a user who follows the link does.</summary>
        void OpenCourse(int courseId)
        {
            // The course id is the whole query string of the link, so course 3 opens from a link
            // ending in Course?3.
            Start("--link", "https://jobhelper.example/Course?" + courseId);
            SignIn("Asha");
        }

        /// <summary>
        /// Returns the first screen line that contains the text. First throws when no line does, so
        /// a missing line fails the test rather than matching an empty string.
        /// </summary>
        string Line(string text) => Screen.Split(Environment.NewLine).First(l => l.Contains(text));

        /// <summary>The question on the screen, from the server's seed.</summary>
        JsonElement Shown() => SeedQuestions.First(q => Screen.Split(Environment.NewLine).Contains(q.GetProperty("QuestionText").GetString()));

        /// <summary>The field numbers of the options of the shown question that are (or are not) in its key.</summary>
        IEnumerable<string> Options(bool inKey)
        {
            var q = Shown();
            // For each letter A to D whose key flag equals inKey, the regex finds the line "(n)
            // checkbox: word  option text" and takes n. The single \d matches fields 1 to 9 only.
            // When no line matches, the failed match yields an empty string.
            return "ABCD".Where(o => q.GetProperty("IsOption" + o).GetBoolean() == inKey)
                .Select(o => Regex.Match(Screen, @"\((\d)\) checkbox: \w+  " + Regex.Escape(q.GetProperty("Option" + o).GetString()) + "\r?$", RegexOptions.Multiline).Groups[1].Value);
        }

        /// <summary>Lets the viewing time pass: the web page's clock is DateTime.Now, which the phone can't move.</summary>
        static void Viewed(VMWebPage page, double minutes) =>
            typeof(VMWebPage).GetProperty("StartTime", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, DateTime.Now.AddMinutes(-minutes));

        /// <summary>
        /// Casts MainPage to FlyoutPage and its Detail to NavigationPage, then returns the top
        /// page's view model. Any other page layout throws an InvalidCastException.
        /// </summary>
        VMWebPage WebPageShown() => (VMWebPage)((NavigationPage)((FlyoutPage)Phone.App.MainPage).Detail).CurrentPage.BindingContext;

        /// <summary>Makes the practice's request for its next question end this way, as the network or server would.</summary>
        void NextQuestionComes(Task<Question> request) =>
            typeof(QBContext).GetField("m_NextQuestionTask", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(((NavigationPage)((FlyoutPage)Phone.App.MainPage).Detail).CurrentPage.BindingContext, request);

        [Fact]
        public void ContentsStepThroughItemsAndMarkAViewedOneDone()
        {
            OpenCourse(1);
            // The course link lands on the contents list, where video items show their thumbnail
            // image before the title.
            Assert.StartsWith("=== Mathematics Basics Contents ===", Screen);
            Assert.Contains("hqdefault.jpg) | Vectors | Essence of linear algebra, chapter 1", Screen);
            Run("tap Multiplication");
            Assert.Contains("(web page: https://en.wikipedia.org/wiki/Multiplication)", Screen);
            // Next steps from one contents item to the following one in list order.
            Run("tap Next");
            Assert.Contains("(web page: https://en.wikipedia.org/wiki/Percentage)", Screen);
            // Four minutes is past the three-minute mark, so closing counts Percentage as done.
            // Multiplication's clock was never moved back, so it stays unmarked.
            Viewed(WebPageShown(), 4);
            Run("tap Close");
            Assert.Contains("Well done!", Screen);
            Run("answer OK");
            Assert.EndsWith("| Percentage  (check mark)", Line("| Percentage"));
            Assert.DoesNotContain("check mark", Line("| Multiplication"));
            // Marking an item done also logs a result whose text names the item and the course.
            Assert.Contains(ResultManager.GetResults(), r => r.ResultLog.StartsWith("Article read: Percentage") && r.ResultLog.Contains("Subject: Mathematics Basics"));
            // The check mark is still there after a restart from the same link, so the done state
            // outlives the app session.
            Restart("--link", "https://jobhelper.example/Course?1");
            Assert.EndsWith("| Percentage  (check mark)", Line("| Percentage"));
        }

        [Fact]
        public void ATopicShowsItsContentsAndPracticesItsQuestions()
        {
            OpenCourse(1);
            Run("tap Percentages");
            Assert.StartsWith("=== Mathematics Basics Topics ===", Screen);
            // Tapping a topic opens the topic pager at that topic, the second of three. One swipe
            // moves on to the third topic, Linear equations.
            Assert.Contains("item 2 of 3 (swipe)" + Environment.NewLine + "Percentages", Screen);
            Run("swipe");
            Assert.Contains("Linear equations" + Environment.NewLine + "## Videos", Screen);
            Run("tap Linear combinations");
            Assert.Contains("(web page: https://www.youtube.com/watch?v=k7RM-ot2NWY)", Screen);
            // The topic's last content item leaves Next disabled.
            Assert.Contains("[Previous]  [Next] (disabled)", Screen);
            Run("tap Share");
            // The share subject pairs the item's name with the course name.
            Assert.Contains("subject \"Linear combinations, span, and basis vectors (Mathematics Basics) on SolsaVex\"", Screen);
            Run("tap Close");
            Run("tap Practice MCQs");
            Assert.StartsWith("=== Linear equations MCQ ===", Screen);
            // A practice opened from a topic asks that topic's questions, checked against the
            // seed's CourseTopicID.
            Assert.Equal(13, Shown().GetProperty("CourseTopicID").GetInt32());
        }

        [Fact]
        public void PracticeScoresFirstTriesAndNewlyLearnedAnswersAndLogsTheSession()
        {
            OpenCourse(3);
            Run("tap Practice MCQs");
            Assert.StartsWith("=== English Grammar MCQ ===", Screen);
            // Worked score: the first question is missed once and then answered, so it counts as
            // newly learned but not scored (0 / 1). The second is right at the first try (1 / 2).
            // The wrong pick is toggled a second time to clear it before the key is picked.
            string wrong = Options(false).First();
            Run("toggle " + wrong);
            Run("tap Check Answer");
            Assert.Contains("Not correct. Try again.", Screen);
            Run("toggle " + wrong);
            foreach (string option in Options(true))
                Run("toggle " + option);
            Run("tap Check Answer");
            Assert.Contains("Correct answer!", Screen);
            Assert.Contains("Score(0 / 1), Newly Learned(1)", Screen);
            Run("tap Next");
            foreach (string option in Options(true))
                Run("toggle " + option);
            Run("tap Check Answer");
            Assert.Contains("Score(1 / 2), Newly Learned(1)", Screen);
            Run("back");
            // Going back ends the session and logs the score together with the course name. The
            // log's lines are joined by \n.
            Assert.Contains(ResultManager.GetResults(), r => r.ResultLog.StartsWith("Practice Score: 1 / 2\nSubject: English Grammar"));
        }

        [Theory]
        [InlineData(false, "Stay tuned!")]
        [InlineData(true, "No internet connection.")]
        public void WhenNoNextQuestionComesThePracticeHidesTheOldOneAndSaysWhy(bool requestFails, string prompt)
        {
            OpenCourse(3);
            Run("tap Practice MCQs");
            string first = Shown().GetProperty("QuestionText").GetString();
            foreach (string option in Options(true))
                Run("toggle " + option);
            Run("tap Check Answer");
            // The pending next-question task is replaced after the answer is checked, so Next
            // finds it already finished. An empty Question gives the "Stay tuned!" prompt, and a
            // failed request gives the connection prompt.
            NextQuestionComes(requestFails ? Task.FromException<Question>(new HttpRequestException("The network dropped.")) : Task.FromResult(new Question()));
            Run("tap Next");
            Assert.Contains(prompt, Screen);
            // In both cases the answered question and the Check Answer button are gone.
            Assert.DoesNotContain(first, Screen);
            Assert.DoesNotContain("[Check Answer]", Screen);
        }

        [Fact]
        public void ReportAMistakeOpensTheQuestionsFeedbackPageAndTheSessionIsLoggedOnce()
        {
            OpenCourse(3);
            Run("tap Practice MCQs");
            int id = Shown().GetProperty("MCQuestionID").GetInt32();
            Run("tap Report a mistake");
            // The feedback page is the server's own, keyed by the question's MCQuestionID.
            Assert.Contains($"(web page: {Server.Url}/Home/Feedback/{id})", Screen);
            // The session's log carries its end time to the second.
            Thread.Sleep(1100);
            Run("tap Close");
            Run("back");
            // Closing the feedback page and then leaving the practice leaves exactly one stored
            // result.
            Assert.Single(ResultManager.GetResults());
        }

        [Fact]
        public void AMockExamRunsItsQuestionsToTheResult()
        {
            OpenCourse(2);
            // Course 2's toolbar offers only the 25-question mock exam.
            Assert.Contains("toolbar: [Share] [Practice MCQs] [Contribute Questions] [Mock Exam (25 questions)] [Books]", Screen);
            Run("tap Mock Exam (25 questions)");
            Run("tap Start");
            // Start shows question 1, and 24 skips reach question 25, where Finish is tapped.
            // Answering No goes straight to the result: nothing attempted, 0/25, and a fail.
            for (int i = 1; i < 25; i++)
                Run("tap Skip");
            Run("tap Finish");
            Run("answer No");
            Assert.Contains("Attempted   0/25", Screen);
            Assert.Contains("Fail", Screen);
        }

        [Theory]
        [InlineData(1, "[Mock Exam (25 questions)] [Mock Exam (50 questions)] [Books]")]
        [InlineData(3, "[Contribute Questions] [Books]")]
        public void MockExamsAreOfferedByTheCoursesQuestionCount(int courseId, string toolbarEnd)
        {
            // Course 1 offers both exam sizes and course 3 offers neither. Books is the last
            // toolbar entry in both cases.
            OpenCourse(courseId);
            Assert.EndsWith(toolbarEnd, Line("toolbar:"));
        }

        [Fact]
        public void ContributeQuestionsOpensTheAddQuestionPage()
        {
            OpenCourse(2);
            Run("tap Contribute Questions");
            // The add-question page is the server's, with the course id passed as a query
            // parameter.
            Assert.Contains($"(web page: {Server.Url}/Home/AddQuestion?CourseID=2)", Screen);
        }

        [Fact]
        public void SharingACourseCarriesItsNameAndLink()
        {
            OpenCourse(4);
            Run("tap Share");
            Assert.Contains("share sheet: title \"Share Physics: Motion\", subject \"Learn Physics: Motion on SolsaVex\"", Screen);
            // The course link appears URL-escaped on the share sheet.
            Assert.Contains(Uri.EscapeDataString("https://jobhelper.example/Course?4"), Screen);
        }

        [Fact]
        public void SharingAnArticleCarriesTheCourseName()
        {
            OpenCourse(2);
            Run("tap Hexadecimal");
            Run("tap Share");
            Assert.Contains("subject \"Hexadecimal (Computer Fundamentals) on SolsaVex\"", Screen);
            // An article's link uses the article's own id, 510, rather than the course id.
            Assert.Contains(Uri.EscapeDataString("https://jobhelper.example/Article?510"), Screen);
        }

        [Fact]
        public void BooksOpenFromTheCourseAndABookOpensItsPage()
        {
            OpenCourse(2);
            Run("tap Books");
            Assert.StartsWith("=== Computer Fundamentals Books ===", Screen);
            Assert.Contains("Open Data Structures", Screen);
            // Opening a book, closing it and opening it again shows that a book page can be
            // reopened.
            Run("tap Think Python");
            Run("tap Close");
            Run("tap Think Python");
            Assert.Contains("(web page: https://greenteapress.com/wp/think-python-2e/)", Screen);
        }

        [Theory]
        [InlineData("A", true)]
        [InlineData("", false)]
        [InlineData("AC", true)]
        [InlineData("A", false)]
        [InlineData("ACD", false)]
        public void AnAnswerIsCorrectOnlyWhenThePicksMatchTheKey(string picks, bool keyHasC)
        {
            // The key is A, plus C when keyHasC, and the picks are toggles. For example, picks
            // "ACD" against key A are not correct but are attempted, while "" is neither correct
            // nor attempted.
            var question = new Question { IsOptionA = true, IsOptionC = keyHasC, IsTogleA = picks.Contains('A'), IsTogleC = picks.Contains('C'), IsTogleD = picks.Contains('D') };
            // Correct means the picked set equals the key exactly. A subset ("A" against "AC") or
            // a superset ("ACD" against "A") is wrong.
            Assert.Equal(picks == (keyHasC ? "AC" : "A"), question.IsAnswerCorrect);
            Assert.Equal(picks != "", question.IsAttempted);
        }

        [Fact]
        public void ShufflingKeepsEachOptionWithItsKeyAndPick()
        {
            // The key is 7 and 11, and only 11 is picked. After each ChangeOption the four texts
            // must all still be there, each carrying its own key and pick flag into whatever slot
            // it lands in.
            var question = new Question { OptionA = "7", OptionB = "9", OptionC = "11", OptionD = "15", IsOptionA = true, IsOptionC = true, IsTogleC = true };
            var orders = new HashSet<string>();
            for (int i = 0; i < 40; i++)
            {
                question.ChangeOption();
                var slots = new[] { (question.OptionA, question.IsOptionA, question.IsTogleA), (question.OptionB, question.IsOptionB, question.IsTogleB),
                    (question.OptionC, question.IsOptionC, question.IsTogleC), (question.OptionD, question.IsOptionD, question.IsTogleD) };
                // The texts are sorted as strings, so "11" and "15" come before "7".
                Assert.Equal(new[] { "11", "15", "7", "9" }, slots.Select(s => s.Item1).OrderBy(t => t));
                Assert.All(slots, s => Assert.Equal(s.Item1 == "7" || s.Item1 == "11", s.Item2));
                Assert.All(slots, s => Assert.Equal(s.Item1 == "11", s.Item3));
                orders.Add(string.Join(",", slots.Select(s => s.Item1)));
            }
            // Forty shuffles must produce more than one order, so a ChangeOption that never moves
            // the options fails.
            Assert.True(orders.Count > 1);
        }

        [Fact]
        public async Task AQuestionsImageIsReadWholeEachTimeItIsAskedFor()
        {
            // QuestionImage1 wraps the byte array. Both reads of its Stream return all 3 bytes, so
            // each call starts a new stream at the first byte.
            var image = (StreamImageSource)new Question { QuestionImage = new byte[] { 1, 2, 3 } }.QuestionImage1;
            for (int i = 0; i < 2; i++)
            {
                using var stream = await image.Stream(CancellationToken.None);
                var read = new MemoryStream();
                await stream.CopyToAsync(read);
                Assert.Equal(3, read.Length);
            }
        }

        [Fact]
        public async Task TheScoreCountsOnlyFetchedQuestionsThatCanBeShown()
        {
            OpenCourse(4);
            Run("tap Practice MCQs");
            // Course 4 has no practice questions, so the page opens on the Stay tuned prompt with
            // no Check Answer button.
            Assert.Contains("Stay tuned!", Screen);
            Assert.DoesNotContain("[Check Answer]", Screen);
            // A second QBContext for the same course is driven directly to check the score
            // arithmetic.
            var practice = new QBContext(new Course { CourseID = 4, Name = "Physics: Motion" });
            // An MCQuestionID of 0 shows that no real question came back.
            Assert.Equal(0, (await practice.GetQuestionAsync()).MCQuestionID);
            // One first-try correct and two later corrects give Score(1 / 0), Newly Learned(2).
            // The count of asked questions stays 0 because the only fetch returned no question.
            // GetScore(false) leaves out the newly learned part.
            practice.NotifyCorrectAttempt(true);
            practice.NotifyCorrectAttempt(false);
            practice.NotifyCorrectAttempt(false);
            Assert.Equal("Score(1 / 0), Newly Learned(2)", practice.GetScore());
            Assert.Equal("Score(1 / 0)", practice.GetScore(false));
        }

        [Theory]
        [InlineData(ContentType.Video, "https://www.youtube.com/watch?v=fNk_zzaMoSs&t=42s", "https://img.youtube.com/vi/fNk_zzaMoSs/hqdefault.jpg")]
        [InlineData(ContentType.Video, "https://youtu.be/1GSjbWt0c9M", "https://img.youtube.com/vi/1GSjbWt0c9M/hqdefault.jpg")]
        [InlineData(ContentType.Video, "https://www.youtube.com/watch?feature=share&v=k7RM-ot2NWY", "https://img.youtube.com/vi/k7RM-ot2NWY/hqdefault.jpg")]
        [InlineData(ContentType.Video, "https://videos.example/lesson1.mp4", "https://content.example/images/AppImages/DefaultVideoThumbnail.png")]
        [InlineData(ContentType.Article, "https://www.youtube.com/watch?v=fNk_zzaMoSs", "https://content.example/images/AppImages/Article.png")]
        public void AThumbnailComesFromTheYouTubeIdOfAVideo(ContentType type, string url, string thumbnail)
        {
            // The YouTube id is taken from a watch link's v parameter wherever it sits in the
            // query, with &t ignored, or from a youtu.be path. Other video links get the default
            // video image, and articles get the article image even when the link is a YouTube one.
            var content = new TopicContent { Type = type, URL = url };
            Assert.Equal(thumbnail, ((UriImageSource)content.ThumbNail).Uri.ToString());
        }

        [Fact]
        public void AnItemIsDoneOnlyAfterMoreThanThreeMinutesOnTopicContent()
        {
            // The page is built by hand with two items, an article and then a video, so the timing
            // rule can be checked without the phone.
            var page = new VMWebPage
            {
                Context = ContextID.TopicContent,
                ContentList = new List<TopicContent> { new TopicContent { Type = ContentType.Article, Name = "Tenses" }, new TopicContent { Type = ContentType.Video, Name = "Gates" } },
                CurrentIndex = 0,
                CourseName = "English"
            };
            // Nothing has been viewed yet, so the item is not done and the result log is empty.
            Assert.False(page.CanMarkDone());
            Assert.Equal("", page.GetResultLog());
            // 2.9 minutes is under the threshold and 3.1 is over it, so the boundary lies between
            // the two.
            Viewed(page, 2.9);
            Assert.False(page.CanMarkDone());
            Viewed(page, 3.1);
            Assert.StartsWith("Article read: Tenses", page.GetResultLog());
            Assert.Contains("Subject: English", page.GetResultLog());
            // GoNext moves to the video and starts its clock again, so the video is not done until
            // its own time has passed.
            page.GoNext();
            Assert.False(page.CanMarkDone());
            Viewed(page, 4);
            Assert.StartsWith("Video watched: Gates", page.GetResultLog());
            // In the ExamResult context the page never marks an item done, even after the time has
            // passed.
            page.Context = ContextID.ExamResult;
            Assert.False(page.CanMarkDone());
        }
    }
}
