/*
 * Covers sign-in and the app-wide behaviour around it: the login page, guest mode, the menu, the
 * theme, stored settings, feedback prompts, sharing, usage logging, the server-down warning, the
 * benefit banner, the profile and the messaging token. Most tests drive the in-process phone and
 * restart it on the same data folder to check what persists between starts. SettingsManager is
 * reached by reflection: Prop, Get and Set look it up by name and read or write its static
 * properties. One test runs the phone program as a process against a closed port. Another
 * registers a token for a second device directly on the test server.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using SolsaVex.AppLogic;
using SolsaVex.Services.Authontication;
using Xamarin.Forms;
using Xunit;

namespace SolsaVex.Tests
{
    public class SessionTests : PhoneTest
    {
        [Fact]
        public void StartsOnTheLoginPage()
        {
            Start();
            Assert.StartsWith("=== Sign in ===", Screen);
            Assert.Contains("[Sign in]", Screen);
            Assert.Contains("[Continue as Guest]", Screen);
        }

        [Fact]
        public void ContinueAsGuestOpensTheDashboard()
        {
            Start();
            Run("tap guest");
            Assert.StartsWith("=== SolsaVex === (menu)", Screen);
            Assert.Contains("Learning", Screen);
            Assert.DoesNotContain("server cannot be reached", Screen);
        }

        [Fact]
        public void TheMenuOpensEachPageAndLogoffReturnsToTheLoginPage()
        {
            Start();
            Run("tap guest");
            foreach (var page in new[] { "My Profile", "Settings", "Benefits", "About" })
            {
                Run("menu");
                Run("tap " + page);
                // Each menu page opens above the dashboard with both the menu and the up button.
                Assert.StartsWith($"=== {page} === (menu) [Navigate up]", Screen);
            }
            Run("menu");
            Run("tap log out");
            Assert.StartsWith("=== Sign in ===", Screen);
        }

        [Fact]
        public void TheThemeSwitchIsStoredAndAppliedAtTheNextStart()
        {
            Start();
            Run("tap guest");
            Run("menu");
            Run("tap settings");
            Assert.Contains("Dark Mode  (1) switch: off", Screen);
            // The toggle is stored, and the restart shows it applied: the last merged resource
            // dictionary is the dark theme.
            Run("toggle 1");
            Restart();
            Assert.Equal("DarkTheme", Application.Current.Resources.MergedDictionaries.Last().GetType().Name);
            Run("tap guest");
            Run("menu");
            Run("tap settings");
            Assert.Contains("Dark Mode  (1) switch: on", Screen);
        }

        // ---- sign-in, session and app-wide jobs ----

        static readonly HttpClient s_Http = new HttpClient();
        /// <summary>
        /// Looks the type up by full name in the app's assembly; GetProperty with no flags finds
        /// only public properties. A wrong name makes Prop return null, so Get and Set throw.
        /// </summary>
        static PropertyInfo Prop(string name) => typeof(App).Assembly.GetType("SolsaVex.AppLogic.SettingsManager").GetProperty(name);
        static object Get(string name) => Prop(name).GetValue(null);
        static void Set(string name, object value) => Prop(name).SetValue(null, value);
        /// <summary>
        /// Removes carriage returns so expectations written with "\n" match the screen.
        /// </summary>
        string Text => Screen.Replace("\r", "");

        void StartAsGuest()
        {
            Start();
            Run("tap guest");
        }

        void OpenProfile()
        {
            Run("menu");
            Run("tap my profile");
        }

        /// <summary>
        /// Sets SOLSAVEX_SHOW_BENEFIT to "1", or removes it with null, just for the start call. The
        /// finally block clears it even if start throws, so later tests start with it off.
        /// </summary>
        string WithBenefitSwitch(Func<string> start, bool on = true)
        {
            Environment.SetEnvironmentVariable("SOLSAVEX_SHOW_BENEFIT", on ? "1" : null);
            try { return start(); }
            finally { Environment.SetEnvironmentVariable("SOLSAVEX_SHOW_BENEFIT", null); }
        }

        /// <summary>
        /// Extracts each MessagingToken value from the server's reply with a regex.
        /// </summary>
        static string[] Tokens(string user) => Regex.Matches(s_Http.GetStringAsync(Server.Url + "/api/CBMessaging/Tokens?p1=" + user).Result,
            "\"MessagingToken\":\"(.*?)\"").Select(m => m.Groups[1].Value).ToArray();

        /// <summary>
        /// A typed name is welcomed title-cased. "forgot" leads to a reset prompt answered with the
        /// name, and "cancel" stays on sign-in with no user.
        /// </summary>
        [Theory]
        [InlineData("ANA lee", null, "Welcome Ana Lee")]
        [InlineData("forgot", "bo RAY", "Welcome Bo Ray")]
        [InlineData("cancel", null, null)]
        public void SignInOpensTheAppAndTheNameIsWelcomedNextTime(string answer, string resetAnswer, string welcome)
        {
            // CurrentUser is static, so it is cleared first to keep an earlier test's user out of
            // the check.
            B2CAuthService.CurrentUser = null;
            Start();
            SignIn(answer);
            if (resetAnswer != null)
                Run("answer " + resetAnswer);
            if (welcome == null)
            {
                Assert.Contains("[Sign in]", Screen);
                Assert.Null(B2CAuthService.CurrentUser);
                return;
            }
            Assert.StartsWith("=== SolsaVex === (menu)", Screen);
            Run("menu");
            Run("tap log out");
            Assert.Contains(welcome, Screen);
        }

        [Fact]
        public void ASignedInAccountIsResumedAtEachStartUntilLogOff()
        {
            Start();
            SignIn("Eve Park");
            string user = B2CAuthService.CurrentUser.UserIdentifier;
            // Clearing the in-memory user makes the restart restore it from stored data.
            B2CAuthService.CurrentUser = null;
            Assert.StartsWith("=== SolsaVex === (menu)", Restart());
            Assert.Equal(user, B2CAuthService.CurrentUser.UserIdentifier);
            Run("menu");
            Assert.StartsWith("=== Sign in ===", Run("tap log out"));
            Assert.Null(B2CAuthService.CurrentUser);
            // Once logged off, a restart returns to sign-in.
            Assert.Contains("[Sign in]", Restart());
        }

        [Fact]
        public void AGuestSendsNoTokenAndIsNotRemembered()
        {
            StartAsGuest();
            // A guest leaves MessagingToken empty, and a restart goes back to sign-in.
            Assert.Equal("", Get("MessagingToken"));
            Assert.StartsWith("=== Sign in ===", Restart());
        }

        [Fact]
        public void PrivacyPolicyOpensTheServersPage()
        {
            Start();
            Run("tap privacy");
            Assert.Contains("browser: " + Server.Url + "/Home/Privacy", Screen);
        }

        /// <summary>
        /// The expected string is AskForFeedBack, LoginCount, and whether the next date is more
        /// than a month away. "remind" resets the count to 0 without moving the date, and "don't
        /// ask" turns asking off.
        /// </summary>
        [Theory]
        [InlineData("yes", "opened: market://details?id=com.ZalratorLorsator.SolsaVex", "True 3 True")]
        [InlineData("no, send", "e-mail: to feedback@solsavex.example", "True 3 True")]
        [InlineData("don't ask", null, "False 3 False")]
        [InlineData("remind", null, "True 0 False")]
        public void EachFeedbackAnswerFromTheMenuDoesItsPart(string answer, string device, string settings)
        {
            StartAsGuest();
            // Starting the count at 3 shows which answers reset it and which keep it.
            Set("LoginCount", 3);
            Run("menu");
            Run("tap feedback");
            Run("answer " + answer);
            Assert.Equal(device != null, Screen.Contains("--- device ---"));
            Assert.Contains(device ?? "", Screen);
            Assert.Equal(settings, $"{Get("AskForFeedBack")} {Get("LoginCount")} {(DateTime)Get("NextFeebackDate") > DateTime.Now.AddMonths(1)}");
        }

        [Fact]
        public void TheDashboardAsksAtTheFifthSignInUntilNeverAsked()
        {
            Start();
            // The prompt appears only at the fifth sign-in. Each earlier one logs out so the next
            // can sign in again.
            for (int login = 1; login <= 5; login++)
            {
                SignIn("Gus Hale");
                Assert.Equal(login == 5, Screen.Contains("Enjoying SolsaVex?"));
                if (login < 5)
                {
                    Run("menu");
                    Run("tap log out");
                }
            }
            Run("answer don't ask");
            // After "don't ask", the restart resumes the signed-in account and shows no dialog.
            Assert.StartsWith("=== SolsaVex === (menu)", Restart());
            Assert.DoesNotContain("--- dialog ---", Screen);
        }

        [Fact]
        public void FeedbackIsDueAtFiveCountedLoginsOnceTheDateHasPassed()
        {
            Start();
            var due = new List<bool>();
            // Seven logins give false for counts 1 to 4 and true from 5 on.
            for (int i = 0; i < 7; i++)
            {
                FeedbackManager.NotifyLogin();
                due.Add(FeedbackManager.IsFeedBackNeeded());
            }
            Assert.Equal(new[] { false, false, false, false, true, true, true }, due);
            // Submitting feedback moves the next date about two months ahead. The check allows a
            // two-second window.
            FeedbackManager.NotifySubmitFeedBack();
            Assert.InRange((DateTime)Get("NextFeebackDate"), DateTime.Now.AddMonths(2).AddSeconds(-2), DateTime.Now.AddMonths(2));
            Restart();
            Assert.False(FeedbackManager.IsFeedBackNeeded());
            // Moving the date into the past makes feedback due again, since the stored login count
            // survives the restart.
            Set("NextFeebackDate", DateTime.Now.AddSeconds(-1));
            Assert.True(FeedbackManager.IsFeedBackNeeded());
        }

        [Fact]
        public void SettingsDefaultOnAFreshInstallAndParseBackAfterARestart()
        {
            Start();
            // These are the defaults on a fresh data folder, in the listed order.
            Assert.Equal("True 0 0 1 0 UNKNOWN Splash.png Light", string.Join(" ", new[] { "AskForFeedBack", "LoginCount",
                "DissmissedBenifitID", "PrefferedLoginMethod", "UserYearOfExperience", "UserName", "ProfileImage", "CurrentTheam" }.Select(Get)));
            // The date must come back to the second, and a mixed-case user name comes back
            // title-cased.
            var date = new DateTime(2027, 3, 4, 5, 6, 7);
            Set("AskForFeedBack", false);
            Set("LoginCount", 4);
            Set("DissmissedBenifitID", 3);
            Set("NextFeebackDate", date);
            Set("UserName", "mARY jane");
            Restart();
            Assert.Equal((false, 4, 3, date, "Mary Jane"), ((bool)Get("AskForFeedBack"), (int)Get("LoginCount"),
                (int)Get("DissmissedBenifitID"), (DateTime)Get("NextFeebackDate"), (string)Get("UserName")));
        }

        [Fact]
        public void ShareHandsTheReferralLinkToTheShareSheet()
        {
            StartAsGuest();
            Run("tap share");
            // A guest's referral link uses "Guest" as its id, escaped as it appears on the share
            // sheet.
            Assert.Contains(Uri.EscapeDataString("https://jobhelper.example/Referral?Guest"), Screen);
            // events.log is tab-separated: the event name, a category, then a value.
            Assert.Contains("LogShareEvent\tApplication\t0", File.ReadAllText(Path.Combine(Home, "events.log")));
        }

        [Fact]
        public void SleepLogsTheMinutesSinceTheStartOrTheLastResume()
        {
            StartAsGuest();
            // The 1.5-second pause makes the first value at least 1.5 / 60, that is 0.025 minutes.
            Thread.Sleep(1500);
            Run("sleep");
            Run("resume");
            Run("sleep");
            var minutes = File.ReadAllLines(Path.Combine(Home, "events.log")).Where(l => l.Contains("\tLogUserEngagementEvent\t"))
                .Select(l => double.Parse(l.Split('\t')[2])).ToList();
            Assert.Equal(2, minutes.Count);
            Assert.InRange(minutes[0], 1.5 / 60, 1);
            // The second value is measured from the resume, so it is under one second.
            Assert.InRange(minutes[1], 0, 1.0 / 60);
        }

        [Fact]
        public void TheServerWarningShowsWhileItIsDownOnly()
        {
            // WebManager reads the server address once per process, so this phone runs as a program against a closed port.
            var port = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 takes a free port, and stopping the listener leaves nothing listening there,
            // so connections to it are refused.
            port.Start();
            var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Phone.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true };
            start.Environment["SOLSAVEX_SERVER_URL"] = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            start.Environment["SOLSAVEX_HOME"] = Home;
            using (var phone = Process.Start(start))
            {
                // Both the dashboard and its next page should show the warning.
                phone.StandardInput.Write("tap guest\nswipe\n");
                phone.StandardInput.Close();
                // Output is split on the prompt, so screens[1] and screens[2] follow the two
                // commands.
                var screens = phone.StandardOutput.ReadToEnd().Split("\n> ");
                phone.WaitForExit();
                Assert.All(new[] { screens[1], screens[2] }, s => Assert.Contains("server cannot be reached", s));
            }
            // The in-process phone uses the running server, so the warning is absent on both
            // pages.
            Start();
            Assert.DoesNotContain("server cannot be reached", Run("tap guest"));
            Assert.DoesNotContain("server cannot be reached", Run("swipe"));
        }

        [Fact]
        public void TheBenefitBannerOpensItsPageAndStaysHiddenOnceDismissed()
        {
            WithBenefitSwitch(() => Start());
            Run("tap guest");
            Assert.Contains("Free résumé review", Screen);
            Run("tap know more");
            Assert.Contains("(web page: https://www.resumereview.example/solsavex)", Screen);
            Run("tap close");
            // Dismissing the offer hides the banner at once.
            Run("tap dismiss");
            Assert.DoesNotContain("Free résumé review", Screen);
            // Even with the switch on after the restart, the dismissed offer stays hidden on both
            // pages.
            WithBenefitSwitch(() => Restart());
            Assert.DoesNotContain("[Dismiss]", Run("tap guest"));
            Assert.DoesNotContain("[Dismiss]", Run("swipe"));
        }

        [Theory]
        [InlineData(false, 0, false)]
        [InlineData(true, 1, true)]
        public void TheBannerNeedsTheSwitchAndAnOfferOtherThanTheDismissed(bool showBenefit, int dismissed, bool shown)
        {
            // The switch is needed, and the offer must differ from the stored dismissed id. The id
            // is set after the start and before entering the dashboard.
            WithBenefitSwitch(() => Start(), showBenefit);
            Set("DissmissedBenifitID", dismissed);
            Assert.Equal(shown, Run("tap guest").Contains("Free résumé review"));
            Assert.Equal(shown, Run("swipe").Contains("Free résumé review"));
        }

        [Fact]
        public void BenefitsListsEveryOfferNewestFirstWithTheSwitchOff()
        {
            StartAsGuest();
            Run("menu");
            Run("tap benefits");
            // (?s) lets "." match newlines, so the order of the three offers is checked across
            // lines.
            Assert.Matches("(?s)- Free résumé review.*- 20% off IELTS coaching.*- Free scholarship test at BrightPath", Screen);
            Run("tap know more");
            Assert.Contains("(web page: https://www.resumereview.example/solsavex)", Screen);
        }

        [Fact]
        public void AboutShowsTheVersionAndKnowMoreOpensThePartnerForm()
        {
            StartAsGuest();
            Run("menu");
            Run("tap about");
            // The version is cut to two parts, for example "1.2".
            Assert.Contains("Version\n" + typeof(App).Assembly.GetName().Version.ToString(2), Text);
            Run("tap know more");
            Assert.Contains("(web page: " + Server.Url + "/Home/CrmCreate)", Screen);
        }

        [Fact]
        public void TheProfileShowsItsDefaultsAndThePickedPhoto()
        {
            // The file only needs to exist with a .png name; its bytes are not an image.
            string photo = Path.Combine(Home, "me.png");
            File.WriteAllText(photo, "png");
            StartAsGuest();
            OpenProfile();
            // The defaults are the splash image, UNKNOWN, 0, India and Student, each on its own
            // line.
            Assert.Contains("<image: Splash.png>\nUNKNOWN\n0\nIndia\nStudent", Text);
            Run("tap splash");
            Run("answer " + photo);
            Run("back");
            OpenProfile();
            Assert.Contains("<image: " + photo + ">", Screen);
        }

        [Fact]
        public void EditedProfileFieldsAreStoredAndShown()
        {
            StartAsGuest();
            OpenProfile();
            Run("tap edit");
            // "type N text" fills edit field N. The name comes back title-cased after the restart.
            foreach (var field in new[] { "1 zoe QUILL", "2 4 Lake Road, Pune", "3 9123456789", "4 Employee", "5 B.Sc.", "6 C#, SQL", "7 3" })
                Run("type " + field);
            Run("tap update");
            Restart();
            Run("tap guest");
            OpenProfile();
            // The profile lists the fields in a different order from the edit form.
            Assert.Contains("Zoe Quill\n0\n4 Lake Road, Pune\n9123456789\nB.Sc.\nC#, SQL\nEmployee\n3", Text);
        }

        [Fact]
        public void OnlyAPdfOrWordFileIsStoredAsTheResume()
        {
            File.WriteAllText(Path.Combine(Home, "notes.txt"), "notes");
            File.WriteAllText(Path.Combine(Home, "cv.pdf"), "%PDF-1.4 cv");
            StartAsGuest();
            OpenProfile();
            Run("tap edit");
            Run("tap upload");
            // A .txt file is refused and leaves ResumeFileName empty.
            Assert.Contains("Unsupported file", Run("answer " + Path.Combine(Home, "notes.txt")));
            Run("answer ok");
            Assert.Equal("", Get("ResumeFileName"));
            Run("tap upload");
            Run("answer " + Path.Combine(Home, "cv.pdf"));
            Assert.Contains("Resume\ncv.pdf", Text);
            // ResumeFileName holds the path of the stored copy, whose content matches the picked
            // file.
            Assert.Equal("%PDF-1.4 cv", File.ReadAllText((string)Get("ResumeFileName")));
        }

        [Fact]
        public void AfterASignInTheMessagingTokenReachesTheServerOnce()
        {
            Start();
            SignIn("Session Token Member");
            string user = B2CAuthService.CurrentUser.UserIdentifier;
            // messaging-token.txt in Home holds this phone's token, and the server lists exactly
            // that one.
            Assert.Equal(new[] { File.ReadAllText(Path.Combine(Home, "messaging-token.txt")) }, Tokens(user));
            // Another device of the member registers; this phone must not send its token again at the next start.
            s_Http.PostAsync(Server.Url + "/api/CBMessaging/UpdateToken", new FormUrlEncodedContent(new Dictionary<string, string>
                { ["UserID"] = user, ["MessagingToken"] = "other-device", ["ApplicationType"] = "SolsaVex" })).Result.EnsureSuccessStatusCode();
            Assert.StartsWith("=== SolsaVex === (menu)", Restart());
            // Only the other device's token is listed, so the restart did not post this phone's
            // token again.
            Assert.Equal(new[] { "other-device" }, Tokens(user));
        }
    }
}
