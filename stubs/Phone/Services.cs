// Stands in for the device services that MainActivity registers before LoadApplication(new App()):
// NativeDependency (Firebase Remote Config, Dynamic Links, Messaging, speech input, toasts), the
// analytics behind IAppEvents, and the Azure AD B2C sign-in page behind IAuthService.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using SolsaVex;
using SolsaVex.QuavoVo;
using SolsaVex.Services.Authontication;
using Xamarin.Forms;

namespace StandInPhone
{
    partial class Phone
    {
        partial void RegisterServices()
        {
            DependencyService.Register<INativeDependency, PhoneNativeDependency>();
            DependencyService.Register<IAppEvents, PhoneAppEvents>();
            DependencyService.Register<IAuthService, PhoneAuthService>();
        }

        private partial Application CreateApp()
        {
            var app = new App();
            DependencyService.Get<IAuthService>().SetParent(this);
            return app;
        }
    }

    /// <summary>What the Android NativeDependency does, with this machine's settings and screen.</summary>
    public class PhoneNativeDependency : INativeDependency
    {
        static Phone Phone => Phone.Current;

        public void SnackBar(string message, int duration, string action, Action<object> callback)
        {
            if (string.IsNullOrEmpty(action) || callback == null)
                Phone.Show("snack bar: " + message);
            else
                Phone.Show("snack bar: " + message, action, () => callback(null));
        }

        public string GetApplicationPath() => Phone.Home;

        /// <summary>
        /// Android returns an app-specific folder on external storage. Here it is a "files" folder
        /// under the phone's data folder, created on the first call.
        /// </summary>
        public string GetExternalFilesDir() => Directory.CreateDirectory(Path.Combine(Phone.Home, "files")).FullName;

        public Task<string> CreateDynamicLink(string PageType, string Parameter) => Task.FromResult(LongLink("https://jobhelper.example/" + PageType + "?" + Parameter, 61));

        public Task<string> CreateReferralLink() => Task.FromResult(LongLink("https://jobhelper.example/Referral?Guest", 43));

        /// <summary>The long dynamic link that the Android code builds before Firebase shortens it.</summary>
        static string LongLink(string link, int minimumVersion)
        {
            return "//jobhelper-links.example/?link=" + Uri.EscapeDataString(link) + "&apn=com.LorvaRex.SolsaVex&amv=" + minimumVersion;
        }

        public bool SetReferral(string ReferrerUid) => true;

        public string GetDynamicLink() => Phone.Link;

        public string GetServerURL() => Phone.ServerUrl;

        public bool GetShowBenefitConfig() => Phone.ShowBenefit;

        public void ShowTostMessage(string Message) => Phone.Show("toast: " + Message);

        public Task<int> GetUserPoints() => Task.FromResult(0);

        public async Task<string> StartSpeechToText() => await Phone.Ask("speak now: type what you say") ?? "";

        public void GetNotificationPage(out string Page, out string ItemID)
        {
            Page = Phone.NotificationPage;
            ItemID = Phone.NotificationItemID;
        }

        /// <summary>The install's messaging token, made once and kept in the data folder.</summary>
        public Task<string> GetMessagingToken()
        {
            string file = Path.Combine(Phone.Home, "messaging-token.txt");
            if (!File.Exists(file))
                File.WriteAllText(file, Guid.NewGuid().ToString("N"));
            return Task.FromResult(File.ReadAllText(file));
        }

        public string GetIconString(string Cell) => Cell == "Right_File" ? "Upload.xml" : "Download.xml";
    }

    /// <summary>Writes each analytics event as a line of events.log in the data folder.</summary>
    public class PhoneAppEvents : IAppEvents
    {
        static void Log(string name, params object[] values)
        {
            File.AppendAllText(Path.Combine(Phone.Current.Home, "events.log"), $"{DateTime.Now:s}\t{name}\t{string.Join("\t", values)}\n");
        }

        public void LogScreenviews(string ScreenName) => Log(nameof(LogScreenviews), ScreenName);

        public void LogSearchEvent(string SearchTerm) => Log(nameof(LogSearchEvent), SearchTerm);

        public void LogViewItemList(string CatagoryName) => Log(nameof(LogViewItemList), CatagoryName);

        public void LogShareEvent(string ContetType, string ItemID) => Log(nameof(LogShareEvent), ContetType, ItemID);

        public void LogUserEngagementEvent(double EnggementTime) => Log(nameof(LogUserEngagementEvent), EnggementTime);

        public void LogTutorialBegin() => Log(nameof(LogTutorialBegin));

        public void LogSelectContentEvent(string ContetType, string Item) => Log(nameof(LogSelectContentEvent), ContetType, Item);

        public void LogTutorialComplete() => Log(nameof(LogTutorialComplete));

        public void LogViewSearchResultEvent(string SearchTerm) => Log(nameof(LogViewSearchResultEvent), SearchTerm);
    }

    /// <summary>
    /// The sign-in page: asks for the account's name on the screen. The account is remembered in
    /// the data folder until sign-out, as MSAL's token cache remembers it on a device.
    /// </summary>
    public class PhoneAuthService : IAuthService
    {
        static string AccountFile => Path.Combine(Phone.Current.Home, "account.txt");

        public void SetParent(object parent)
        {
        }

        public async Task<SignInResult> SignInAsync()
        {
            string name = await Phone.Current.Ask("sign in: type your account name, or forgot to reset the password");
            if (string.IsNullOrWhiteSpace(name))
                throw new OperationCanceledException("The user cancelled the sign-in.");
            if (name.Trim().Equals("forgot", StringComparison.OrdinalIgnoreCase))
                return new SignInResult { ForgotPassword = true };
            return new SignInResult { Context = SignIn(name) };
        }

        public async Task<UserContext> ResetPasswordAsync()
        {
            string name = await Phone.Current.Ask("reset password: type your account name");
            if (string.IsNullOrWhiteSpace(name))
                throw new OperationCanceledException("The user cancelled the password reset.");
            return SignIn(name);
        }

        public Task<UserContext> EditProfileAsync() => Task.FromResult(B2CAuthService.CurrentUser);

        public Task<UserContext> SignOutAsync()
        {
            File.Delete(AccountFile);
            B2CAuthService.CurrentUser = null;
            return Task.FromResult(new UserContext());
        }

        public Task<bool> IsUserSignedIn()
        {
            if (File.Exists(AccountFile))
                SignIn(File.ReadAllText(AccountFile));
            return Task.FromResult(File.Exists(AccountFile));
        }

        /// <summary>The same account name always gives the same UserIdentifier.</summary>
        static UserContext SignIn(string name)
        {
            name = name.Trim();
            File.WriteAllText(AccountFile, name);
            string[] names = name.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            byte[] hash;
            // The identifier comes from the lowercased name, so "Ann Lee" and "ann lee" sign in as
            // the same user. Azure AD B2C instead gives each account its own object id when the
            // account is created.
            using (var md5 = MD5.Create())
                hash = md5.ComputeHash(Encoding.UTF8.GetBytes(name.ToLowerInvariant()));
            B2CAuthService.CurrentUser = new UserContext
            {
                UserIdentifier = new Guid(hash).ToString(),
                GivenName = names[0],
                FamilyName = names.Length > 1 ? names[1] : "",
                AccessToken = "phone-token-" + new Guid(hash).ToString("N")
            };
            return B2CAuthService.CurrentUser;
        }
    }
}
