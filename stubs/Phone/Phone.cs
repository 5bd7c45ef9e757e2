// Stands in for the Android phone that runs the app (002_SolsaVexDroid's MainActivity and the
// Xamarin.Forms renderers): it starts Forms, registers the device's services, loads the real App
// and shows its screen as text. Commands are typed one a line; Run returns the screen after each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Essentials = Xamarin.Essentials;

namespace StandInPhone
{
    public sealed partial class Phone
    {
        sealed class Dialog
        {
            public string Text;
            public List<string> Choices;
            public bool TakesText;
            public Action<string> Answer;
        }

        static readonly Rectangle s_Screen = new Rectangle(0, 0, 360, 640);
        static readonly ConditionalWeakTable<WebView, string> s_LoadedPages = new ConditionalWeakTable<WebView, string>();

        readonly UiLoop m_Loop = new UiLoop();
        readonly List<Dialog> m_Dialogs = new List<Dialog>();
        readonly List<string> m_DeviceLines = new List<string>();
        readonly List<(string Text, Action Tap)> m_DeviceTargets = new List<(string, Action)>();
        List<Page> m_Shown = new List<Page>();
        Page m_LaidOut;
        Screen m_Screen;
        bool m_Asleep;

        /// <summary>The phone running now; the device services registered with Forms act for it.</summary>
        public static Phone Current { get; private set; }

        /// <summary>SOLSAVEX_HOME: the data folder (SQLite file, properties, logs).</summary>
        public string Home { get; private set; }

        /// <summary>SOLSAVEX_SERVER_URL, by default the server stand-in on this machine.</summary>
        public string ServerUrl { get; private set; }

        /// <summary>
        /// SOLSAVEX_SHOW_BENEFIT (true or 1), the remote setting that allows the benefit banner; off
        /// by default, as in the Android head's RemoteConfigDefaults.
        /// </summary>
        public bool ShowBenefit { get; private set; }

        /// <summary>
        /// The deep link the phone was opened with (--link URL), or empty. A shared dynamic link gives
        /// its link parameter, as FirebaseDynamicLinks hands it to the launcher; any other URL is kept.
        /// </summary>
        public string Link { get; private set; } = "";

        /// <summary>The notification the phone was opened from (--notification PAGE ITEMID), or empty.</summary>
        public string NotificationPage { get; private set; } = "";

        public string NotificationItemID { get; private set; } = "";

        public Application App { get; private set; }

        /// <summary>Unhandled exceptions from the app, each with its stack trace.</summary>
        public List<string> Crashes { get; } = new List<string>();

        public bool HasQuit { get; private set; }

        public string Start(params string[] args)
        {
            Current = this;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--link" && i + 1 < args.Length)
                    Link = DeepLink(args[++i]);
                else if (args[i] == "--notification" && i + 2 < args.Length)
                {
                    NotificationPage = args[++i];
                    NotificationItemID = args[++i];
                }
            }
            Home = Environment.GetEnvironmentVariable("SOLSAVEX_HOME");
            if (string.IsNullOrEmpty(Home))
                Home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".solsavex");
            Directory.CreateDirectory(Home);
            ServerUrl = Environment.GetEnvironmentVariable("SOLSAVEX_SERVER_URL");
            if (string.IsNullOrEmpty(ServerUrl))
                ServerUrl = "http://127.0.0.1:5080";
            string showBenefit = Environment.GetEnvironmentVariable("SOLSAVEX_SHOW_BENEFIT");
            ShowBenefit = showBenefit == "1" || "true".Equals(showBenefit, StringComparison.OrdinalIgnoreCase);

            Device.PlatformServices = new PhonePlatformServices(m_Loop);
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, PhoneSystemResources>();
            DependencyService.Register<IDeserializer, PropertiesFile>();
            Essentials.DeviceSink.Show = Show;
            Essentials.DeviceSink.Ask = Ask;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, alert) =>
                OpenDialog(alert.Title + Environment.NewLine + alert.Message, new[] { alert.Accept, alert.Cancel }, false,
                    answer => alert.SetResult(answer != null && answer == alert.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet", (page, sheet) =>
                OpenDialog(sheet.Title, sheet.Buttons.Concat(new[] { sheet.Destruction, sheet.Cancel }), false, sheet.SetResult));
            // The prompt returns exactly the typed text, so an empty answer gives an empty string
            // and typing the Cancel label cancels; InitialValue and Placeholder are only shown,
            // whereas the Forms prompt on Android puts InitialValue into its text field and
            // returns it if it is left unchanged.
            MessagingCenter.Subscribe<Page, PromptArguments>(this, "Xamarin.SendPrompt", (page, prompt) =>
                OpenDialog(prompt.Title + Environment.NewLine + prompt.Message + Environment.NewLine + $"({prompt.Placeholder}: {prompt.InitialValue})",
                    new[] { prompt.Cancel }, true, answer => prompt.SetResult(answer == prompt.Cancel ? null : answer)));
            m_Loop.Crashed = ex =>
            {
                Crashes.Add(ex.ToString());
                Show("CRASH: " + ex);
                Console.Error.WriteLine(ex);
            };
            m_Loop.AfterWork = UpdatePages;

            // Each start is a new app process: ResultManager opens its database again, in this Home.
            var flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            (typeof(SolsaVex.AppLogic.ResultManager).GetField("m_Connection", flags).GetValue(null) as IDisposable)?.Dispose();
            typeof(SolsaVex.AppLogic.ResultManager).GetField("m_bInitialized", flags).SetValue(null, false);

            RegisterServices();
            m_Loop.Post(state =>
            {
                App = CreateApp();
                Application.SetCurrentApplication(App);
                Essentials.DeviceSink.AppVersion = App.GetType().Assembly.GetName().Version.ToString(2);
                App.SendStart();
            }, null);
            return Settle(null);
        }

        static string DeepLink(string url)
        {
            int query = url.IndexOf('?');
            return (query < 0 ? null : System.Web.HttpUtility.ParseQueryString(url.Substring(query + 1))["link"]) ?? url;
        }

        /// <summary>The device's services that the app asks DependencyService for (Services.cs).</summary>
        partial void RegisterServices();

        private partial Application CreateApp();

        /// <summary>Runs one typed command and returns the screen once the app is idle.</summary>
        public string Run(string command)
        {
            Current = this;
            var words = (command ?? "").Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length > 0 ? words[0].ToLowerInvariant() : "show";
            string rest = words.Length > 1 ? words[1].Trim() : "";
            if (verb == "quit")
            {
                Stop();
                return "(the phone is off)";
            }
            string error = null;
            Action action = null;
            if (m_Asleep && verb != "resume" && verb != "show")
                error = "the app is in the background: type resume";
            else if (m_Dialogs.Count > 0 && verb != "answer" && verb != "back" && verb != "show")
                error = "a dialog is open: answer it or go back";
            else
                action = Command(verb, rest, ref error);
            if (action != null)
                m_Loop.Post(state => action(), null);
            return Settle(error);
        }

        Action Command(string verb, string rest, ref string error)
        {
            switch (verb)
            {
                case "show":
                    return null;
                case "tap":
                    var target = m_Screen.Targets.FirstOrDefault(t => !string.IsNullOrEmpty(t.Text) && rest.Length > 0 && t.Text.IndexOf(rest, StringComparison.OrdinalIgnoreCase) >= 0);
                    if (target.Tap == null)
                        error = "nothing to tap that says: " + rest;
                    return target.Tap;
                case "type":
                case "toggle":
                    var parts = rest.Split(new[] { ' ' }, 2);
                    if (!int.TryParse(parts[0], out int number) || m_Screen == null || number < 1 || number > m_Screen.Inputs.Count)
                    {
                        error = "no field " + parts[0];
                        return null;
                    }
                    return verb == "type" ? Type(m_Screen.Inputs[number - 1], parts.Length > 1 ? parts[1] : "", ref error) : Toggle(m_Screen.Inputs[number - 1], ref error);
                case "search":
                    var bar = m_Screen?.Inputs.OfType<SearchBar>().FirstOrDefault();
                    if (bar == null)
                        error = "no search field";
                    return bar == null ? (Action)null : () =>
                    {
                        bar.Text = rest;
                        bar.OnSearchButtonPressed();
                    };
                case "answer":
                    if (m_Dialogs.Count == 0)
                    {
                        error = "no dialog is open";
                        return null;
                    }
                    var dialog = m_Dialogs[m_Dialogs.Count - 1];
                    string choice = dialog.Choices.FirstOrDefault(c => string.Equals(c, rest, StringComparison.OrdinalIgnoreCase))
                        ?? (dialog.TakesText ? rest : dialog.Choices.FirstOrDefault(c => rest.Length > 0 && c.IndexOf(rest, StringComparison.OrdinalIgnoreCase) >= 0));
                    if (choice == null)
                        error = "no such choice: " + rest;
                    return choice == null ? (Action)null : () => CloseDialog(dialog, choice);
                case "menu":
                    if (m_Screen?.Flyout == null)
                        error = "this page has no menu";
                    return m_Screen?.Flyout == null ? (Action)null : () => m_Screen.Flyout.IsPresented = true;
                case "swipe":
                    var carousel = m_Screen?.Carousel;
                    var carouselView = m_Screen?.CarouselView;
                    if (carousel == null && carouselView == null)
                    {
                        error = "nothing to swipe";
                        return null;
                    }
                    int step = rest == "back" ? -1 : 1;
                    if (carousel == null)
                    {
                        int count = carouselView.ItemsSource.Cast<object>().Count(), next = carouselView.Position + step;
                        return () => carouselView.Position = carouselView.Loop ? (next + count) % count : Math.Max(0, Math.Min(next, count - 1));
                    }
                    // CarouselPage wraps around here: with 3 pages, swiping on from the last
                    // (index 2) gives (2 + 1 + 3) % 3 = 0, the first page, whereas the Android
                    // CarouselPage stops at its first and last pages.
                    return () => carousel.CurrentPage = carousel.Children[(carousel.Children.IndexOf(carousel.CurrentPage) + step + carousel.Children.Count) % carousel.Children.Count];
                case "back":
                    return Back;
                case "sleep":
                    m_Asleep = true;
                    return Pause;
                case "resume":
                    if (!m_Asleep)
                        return null;
                    m_Asleep = false;
                    return () =>
                    {
                        App.SendResume();
                        m_Shown.ForEach(page => page.SendAppearing());
                    };
            }
            error = "unknown command: " + verb + " (tap, type, toggle, search, answer, menu, swipe, back, sleep, resume, show, quit)";
            return null;
        }

        static Action Type(View input, string text, ref string error)
        {
            switch (input)
            {
                case InputView field:
                    return () => field.Text = text;
                case Picker picker:
                    var items = picker.Items.Count > 0 ? picker.Items.Cast<object>().ToList() : picker.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
                    int index = items.FindIndex(i => $"{i}".IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
                    if (index < 0)
                        error = "no such choice: " + text;
                    return index < 0 ? (Action)null : () => picker.SelectedIndex = index;
                case Slider slider when double.TryParse(text, out double value):
                    return () => slider.Value = value;
            }
            error = "cannot type into that field";
            return null;
        }

        static Action Toggle(View input, ref string error)
        {
            if (input is Switch toggle)
                return () => toggle.IsToggled = !toggle.IsToggled;
            if (input is CheckBox check)
                return () => check.IsChecked = !check.IsChecked;
            error = "that field is not a switch";
            return null;
        }

        /// <summary>The back key: closes a dialog or the menu, else goes back a page, else leaves the app.</summary>
        void Back()
        {
            if (m_Dialogs.Count > 0)
            {
                CloseDialog(m_Dialogs[m_Dialogs.Count - 1], null);
                return;
            }
            if (m_Screen?.Flyout?.IsPresented == true)
            {
                m_Screen.Flyout.IsPresented = false;
                return;
            }
            var modals = App.NavigationProxy.ModalStack;
            var page = modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage;
            if (page.SendBackButtonPressed())
                return;
            if (modals.Count > 0)
                App.MainPage.Navigation.PopModalAsync();
            else
            {
                m_Asleep = true;
                Pause();
            }
        }

        /// <summary>
        /// Leaves the app as FormsAppCompatActivity does: OnPause sends Disappearing to the shown
        /// pages, OnStop sends Sleep; on the way back Resume comes before Appearing.
        /// </summary>
        void Pause()
        {
            foreach (var page in Enumerable.Reverse(m_Shown))
                page.SendDisappearing();
            App.SendSleep();
        }

        /// <summary>Ends the app as when the user leaves it and the system stops it.</summary>
        public void Stop()
        {
            if (App != null && !m_Asleep && !HasQuit)
            {
                m_Loop.Post(state => App.SendSleep(), null);
                m_Loop.RunUntilIdle();
            }
            HasQuit = true;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, "Xamarin.SendAlert");
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(this, "Xamarin.ShowActionSheet");
            MessagingCenter.Unsubscribe<Page, PromptArguments>(this, "Xamarin.SendPrompt");
        }

        /// <summary>Puts what the device did on the screen (toast, share sheet, e-mail, call...).</summary>
        public void Show(string line) => m_DeviceLines.Add(line);

        /// <summary>Shows what the device did with an action the user can tap on the next screen.</summary>
        public void Show(string line, string actionText, Action action)
        {
            Show(line + " [" + actionText + "]");
            m_DeviceTargets.Add((actionText, action));
        }

        /// <summary>Asks the user on the screen; completes with the answer, or null when cancelled.</summary>
        public Task<string> Ask(string question)
        {
            var answer = new TaskCompletionSource<string>();
            OpenDialog(question, new List<string> { "cancel" }, true, text => answer.SetResult(text == "cancel" ? null : text));
            return answer.Task;
        }

        void OpenDialog(string text, IEnumerable<string> choices, bool takesText, Action<string> answer)
        {
            if (Current != this)
                return;
            m_Dialogs.Add(new Dialog { Text = text, Choices = choices.Where(c => c != null).ToList(), TakesText = takesText, Answer = answer });
            m_Loop.UserWaits++;
        }

        void CloseDialog(Dialog dialog, string answer)
        {
            m_Dialogs.Remove(dialog);
            m_Loop.UserWaits--;
            dialog.Answer(answer);
        }

        /// <summary>
        /// Sends Appearing and Disappearing as the renderers do when the shown pages change (main
        /// page, pushes and pops, the detail page, the current tab or carousel page), marks pages as
        /// rendered and lays a new main page out on the screen.
        /// </summary>
        void UpdatePages()
        {
            if (App?.MainPage == null)
                return;
            var shown = new List<Page>();
            var modals = App.NavigationProxy.ModalStack;
            Collect(modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage, shown);
            var old = m_Shown;
            m_Shown = shown;
            foreach (var page in old.Where(p => !shown.Contains(p)).Reverse())
                page.SendDisappearing();
            foreach (var page in shown.Where(p => !old.Contains(p)))
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
            if (App.MainPage != m_LaidOut)
            {
                m_LaidOut = App.MainPage;
                // Flyout and detail both get the whole 360 by 640 screen, while on Android the
                // flyout is a drawer narrower than the screen that slides over the detail.
                if (m_LaidOut is FlyoutPage flyout)
                    flyout.FlyoutBounds = flyout.DetailBounds = s_Screen;
                m_LaidOut.Layout(s_Screen);
            }
        }

        /// <summary>
        /// Nothing is fetched: Navigating is sent, a Cancel set by its handlers is not read, and
        /// Navigated always reports Success for the URL, whereas the Android web view renderer
        /// loads the page and reports a cancelled or failed load as such.
        /// </summary>
        static void LoadPage(WebView web)
        {
            string url = (web.Source as UrlWebViewSource)?.Url;
            s_LoadedPages.AddOrUpdate(web, url);
            web.SendNavigating(new WebNavigatingEventArgs(WebNavigationEvent.NewPage, web.Source, url));
            web.SendNavigated(new WebNavigatedEventArgs(WebNavigationEvent.NewPage, web.Source, url, WebNavigationResult.Success));
        }

        static void Collect(Page page, List<Page> shown)
        {
            shown.Add(page);
            if (page is FlyoutPage flyout)
            {
                Collect(flyout.Flyout, shown);
                Collect(flyout.Detail, shown);
            }
            else if (page is IPageContainer<Page> container && container.CurrentPage != null)
                Collect(container.CurrentPage, shown);
        }

        /// <summary>Waits until the app is idle, then draws the screen.</summary>
        string Settle(string error)
        {
            bool idle = m_Loop.RunUntilIdle();
            var lines = new List<string>();
            if (error != null)
                lines.Add("! " + error);
            if (App?.MainPage != null)
            {
                // A web view on the screen loads its page, as the web view renderer does, and the
                // app hears Navigating and Navigated; then the screen is drawn again.
                for (int load = 0; load < 3; load++)
                {
                    var modals = App.NavigationProxy.ModalStack;
                    m_Loop.Post(state => m_Screen = new Screen(modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage), null);
                    m_Loop.RunUntilIdle();
                    var pages = m_Screen?.WebViews.Where(web => (web.Source as UrlWebViewSource)?.Url != (s_LoadedPages.TryGetValue(web, out string url) ? url : null)).ToList();
                    if (pages == null || pages.Count == 0)
                        break;
                    m_Loop.Post(state => pages.ForEach(LoadPage), null);
                    m_Loop.RunUntilIdle();
                }
                if (m_Screen != null)
                {
                    lines.Add(m_Screen.Text);
                    m_Screen.Targets.AddRange(m_DeviceTargets);
                }
            }
            else
                lines.Add("(the app did not start)");
            if (m_Asleep)
                lines.Add("(the app is in the background: type resume)");
            if (m_Dialogs.Count > 0)
            {
                var dialog = m_Dialogs[m_Dialogs.Count - 1];
                lines.Add("--- dialog ---");
                lines.Add(dialog.Text.Trim());
                lines.Add("choices: " + string.Join(" ", dialog.Choices.Select(c => "[" + c + "]")) + (dialog.TakesText ? " or type the answer" : ""));
            }
            if (m_DeviceLines.Count > 0)
            {
                lines.Add("--- device ---");
                lines.AddRange(m_DeviceLines);
                m_DeviceLines.Clear();
            }
            m_DeviceTargets.Clear();
            if (!idle)
                lines.Add("(the app is still busy)");
            return string.Join(Environment.NewLine, lines);
        }
    }
}
