using System.Linq;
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
            Run("toggle 1");
            Restart();
            Assert.Equal("DarkTheme", Application.Current.Resources.MergedDictionaries.Last().GetType().Name);
            Run("tap guest");
            Run("menu");
            Run("tap settings");
            Assert.Contains("Dark Mode  (1) switch: on", Screen);
        }
    }
}
