/*
 * Hosts the Android side of the Xamarin.Forms app. MainActivity starts the Forms app and its
 * plugins, creates the notification channel, joins a messaging topic and turns a
 * speech-recognition activity result into an awaitable string. MyFireMessagingService shows each
 * incoming cloud message as a notification whose tap intent carries the message data, and records
 * the message as an alert through ResultManager. NativeDependency is registered with the Forms
 * DependencyService and gives shared code speech input, folder paths, remote config values, short
 * dynamic links and the notification target held by SplashActivity. SDLCompleteLisner and
 * DataLisner adapt Java completion callbacks into TaskCompletionSource results. Speech input goes
 * through MainActivity.Instance, which is set only in OnCreate, so the activity must exist before
 * StartSpeechToText is called.
 */
using Firebase.DynamicLinks;
using Firebase.Iid;
using Firebase.RemoteConfig;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Gms.Extensions;
using Android.Gms.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using Firebase;
using Firebase.Messaging;
using FFImageLoading.Forms.Platform;
using ImageCircle.Forms.Plugin.Droid;
using Java.Util;
using Microsoft.Identity.Client;
using Plugin.CurrentActivity;
using Plugin.Permissions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SolsaVex.AppLogic;
using SolsaVex.Services.Authontication;
using Firebase.Database;

[assembly: Xamarin.Forms.Dependency(typeof(SolsaVex.Droid.NativeDependency))]

namespace SolsaVex.Droid
{
    /// <summary>
    /// MainLauncher is false, so this activity is not the launcher entry. Orientation and screen
    /// size changes are declared handled, so rotation does not recreate it, and Instance and any
    /// pending voice task stay valid.
    /// </summary>
    [Activity(Label = "SolsaVex", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        /// <summary>
        /// Assigned in OnCreate and read by NativeDependency.StartSpeechToText, so it refers to the
        /// most recently created instance.
        /// </summary>
        public static MainActivity Instance { get; set; }

        /// <summary>
        /// Used both to create the channel and to build each notification in ShowNotificatios. On
        /// API 26 and above the two must match, or the notification has no channel to post to.
        /// </summary>
        public static readonly string CHANNEL_ID = "UserEngagement";

        /// <summary>
        /// The speech request's code; OnActivityResult picks out its result by it.
        /// </summary>
        const int ID_VOICE = 9002;
        /// <summary>
        /// Each GetVoiceText call replaces this source, so only the latest request's task is
        /// completed.
        /// </summary>
        TaskCompletionSource<string> m_VoiceCompletion;

        protected override void OnCreate(Bundle bundle)
        {
            Instance = this;

            // The tab and toolbar layouts must be set before base.OnCreate so that Forms uses them
            // when it builds its chrome.
            global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;
            global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;

            base.OnCreate(bundle);

            // Renderers, Essentials, Firebase and Forms are all initialised before
            // LoadApplication. FirebaseApp must be ready before the topic subscription below and
            // before NativeDependency, which uses Remote Config, is first resolved.
            ImageCircleRenderer.Init();
            CachedImageRenderer.Init(true);
            Xamarin.Essentials.Platform.Init(this, bundle);
            FirebaseApp.InitializeApp(this);
            global::Xamarin.Forms.Forms.Init(this, bundle);
            // Registers this activity with the CurrentActivity plugin, which
            // NativeDependency.GetCurrentWindow later reads.
            CrossCurrentActivity.Current.Init(this, bundle);

            LoadApplication(new App());
            // Runs after LoadApplication. It hands this activity to the auth service, whose
            // interactive results come back through OnActivityResult.
            global::Xamarin.Forms.DependencyService.Get<IAuthService>().SetParent(this);

            // The returned flag is discarded here; the call only queries availability.
            IsPlayServicesAvailable();
            CreateNotificationChannel();
            // Topic subscription makes messages sent to this topic reach MyFireMessagingService on
            // this device.
            FirebaseMessaging.Instance.SubscribeToTopic("SolsaVexAll");
        }

        public bool IsPlayServicesAvailable()
        {
            // Only ConnectionResult.Success gives true; any other code, such as services missing
            // or needing an update, gives false.
            int ResultCode = GoogleApiAvailability.Instance
                                                .IsGooglePlayServicesAvailable(this);

            return ResultCode == ConnectionResult.Success;
        }

        void CreateNotificationChannel()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
            {
                // Notification channels are new in API 26 (and not a part of the
                // support library). There is no need to create a notification
                // channel on older versions of Android.
                return;
            }

            var channel = new NotificationChannel(CHANNEL_ID,
                                                  "FCM Notifications",
                                                  NotificationImportance.Default)
            {
                Description = "Firebase Cloud Messages appear in this channel"
            };

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);
            notificationManager.CreateNotificationChannel(channel);
        }

        /// <summary>
        /// Starts the system recognizer and returns a task that OnActivityResult completes. Input
        /// ends after 1500 ms of silence, the requested minimum length is 15000 ms, one match is
        /// asked for, and the language is the device locale's tag (e.g. en-US).
        /// </summary>
        public Task<string> GetVoiceText()
        {
            m_VoiceCompletion = new TaskCompletionSource<string>();

            var voiceIntent = new Intent(Android.Speech.RecognizerIntent.ActionRecognizeSpeech);
            voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraLanguageModel, Android.Speech.RecognizerIntent.LanguageModelFreeForm);
            voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraPrompt, "Speak now");
            voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraSpeechInputCompleteSilenceLengthMillis, 1500);
            voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraSpeechInputPossiblyCompleteSilenceLengthMillis, 1500);
            voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraSpeechInputMinimumLengthMillis, 15000);
            voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraMaxResults, 1);
            voiceIntent.PutExtra(Android.Speech.RecognizerIntent.ExtraLanguage, Java.Util.Locale.Default.ToLanguageTag());
            StartActivityForResult(voiceIntent, ID_VOICE);

            return m_VoiceCompletion.Task;
        }
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Every activity result goes to the MSAL continuation helper before the switch, so
            // sign-in flows started through the auth service can finish here.
            AuthenticationContinuationHelper.SetAuthenticationContinuationEventArgs(requestCode, resultCode, data);

            switch (requestCode)
            {
                case ID_VOICE:
                    {
                        // A cancelled or failed recognition completes the task with an empty
                        // string rather than faulting it. Example: result Ok with matches ["open
                        // jobs"] yields "open jobs".
                        string voicetext = "";
                        if (resultCode == Result.Ok)
                        {
                            var matches = data.GetStringArrayListExtra(Android.Speech.RecognizerIntent.ExtraResults);
                            if (matches.Count != 0)
                                voicetext = matches[0];
                        }
                        m_VoiceCompletion.SetResult(voicetext);
                        break;
                    }
            }
        }
        /// <summary>
        /// Permission results are forwarded to both the Permissions plugin and Essentials so that
        /// requests made through either one complete.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }

    [Service]
    [IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    class MyFireMessagingService : FirebaseMessagingService
    {
        // Both fields are reset to empty for each message that has a data payload before they are
        // read.
        private string m_Page { get; set; } = "";
        private string m_ItemID { get; set; } = "";

        public override void OnNewToken(string Token)
        {
            
            base.OnNewToken(Token);
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            base.OnMessageReceived(message);
            // A data-only message has no notification part, and then no title or body.
            string Title = message.GetNotification()?.Title;
            string Detail = message.GetNotification()?.Body;
            ShowNotificatios(Detail, Title, message.Data);

            if (message.Data != null)
            {
                m_Page = "";
                m_ItemID = "";
                try
                {
                    // A missing key throws and is swallowed, and the alert then carries an empty
                    // page or item.
                    m_Page = message.Data["Page"];
                    m_ItemID = message.Data["ItemID"];
                }
                catch { }
            }

            // The alert is stamped with local time and keeps whichever Page and ItemID were read,
            // empty when absent.
            ResultManager.AddAlert(new AlertRecord()
            {
                Title = Title,
                Detail = Detail,
                TimeStamp = DateTime.Now,
                Page = m_Page,
                ItemID = m_ItemID
            });
        }


        // Builds a tap action that reopens MainActivity; ClearTop removes activities above an
        // existing MainActivity instance. Each data entry is copied into the intent as a string
        // extra.
        public void ShowNotificatios(string body, string Header, IDictionary<string, string> data)
        {
            var notificationBuilder = new Notification.Builder(this, MainActivity.CHANNEL_ID)
            .SetSmallIcon(Resource.Drawable.Notif);

            var intent = new Intent(this, typeof(MainActivity));
            intent.AddFlags(ActivityFlags.ClearTop);
            foreach (var key in data.Keys)
            {
                intent.PutExtra(key, data[key]);
            }

            // UpdateCurrent puts this message's extras on the pending intent that an earlier
            // notification left behind.
            var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.UpdateCurrent);
            notificationBuilder.SetContentIntent(pendingIntent);
            // The same drawable serves as both the small and the large icon.
            notificationBuilder.SetLargeIcon(BitmapFactory.DecodeResource(Resources, Resource.Drawable.Notif));
            notificationBuilder.SetContentTitle(Header);
            notificationBuilder.SetContentText(body);
            // Tapping the notification dismisses it.
            notificationBuilder.SetAutoCancel(true);

            var notificationManager = (NotificationManager)GetSystemService(NotificationService);

            // Publish the notification:
            const int notificationId = 1;
            // A fixed id means each new message replaces the previous notification instead of
            // adding another.
            notificationManager.Notify(notificationId, notificationBuilder.Build());
        }
    }

    /// <summary>
    /// Bridges the Java task callback of a short-link request into a .NET task that always
    /// completes with a string.
    /// </summary>
    class SDLCompleteLisner : Java.Lang.Object, IOnCompleteListener
    {
        public TaskCompletionSource<string> Result { get; } = new TaskCompletionSource<string>();

        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                // task.Result is a Java object, so it is cast to the short link interface to read
                // ShortLink.
                IShortDynamicLink result = task.Result.JavaCast<IShortDynamicLink>();
                Result.SetResult(result.ShortLink.ToString());
            }
            else
            {
                // A failed request resolves with no link, so the caller shares without one.
                Result.SetResult(string.Empty);
            }
        }
    }

    /// <summary>
    /// Created by DependencyService when shared code first asks for INativeDependency. The
    /// constructor applies Remote Config defaults and starts a fetch without waiting for it.
    /// </summary>
    public class NativeDependency : INativeDependency
    {
        public NativeDependency()
        {
            // Defaults from the XML resource mean GetServerURL and GetShowBenefitConfig return
            // usable values before any fetch completes.
            FirebaseRemoteConfig.Instance.SetDefaults(Resource.Xml.RemoteConfigDefaults);
            UpdateConfigAsync();
        }

        public Task<string> StartSpeechToText()
        {
            return MainActivity.Instance.GetVoiceText();
        }

        /// <summary>
        /// Runs without being awaited. A fetch error is swallowed, so the defaults or the last
        /// activated values stay in force. ActivateFetched makes fetched values visible to later
        /// Get calls.
        /// </summary>
        async void UpdateConfigAsync()
        {
            try
            {
                await FirebaseRemoteConfig.Instance.FetchAsync();
                FirebaseRemoteConfig.Instance.ActivateFetched();
            }
            catch { }
        }

        public string GetApplicationPath()
        {
            // On Xamarin.Android the Personal folder maps to the app's private internal files
            // directory.
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
        }

        public string GetExternalFilesDir()
        {
            // Passing null returns the root of the app-specific directory on external storage.
            return Application.Context.GetExternalFilesDir(null).AbsolutePath;
        }

        public Task<string> CreateDynamicLink(string PageType, string Parameter)
        {
            // PageType becomes the path and Parameter the query; for example Job and id=5 produce
            // a link ending in /Job?id=5.
            return CreateDYLinkHelper("https://jobhelper.example/" + PageType + "?" + Parameter);
        }

        /// <summary>
        /// Works in two steps. A long link is built locally with the Android package and a minimum
        /// version code, default 61. It is then sent to be shortened, and the listener completes
        /// the returned task.
        /// </summary>
        Task<string> CreateDYLinkHelper(string LinkURL, int MinimumVersion = 61)
        {
            var LongLink = FirebaseDynamicLinks.Instance
                .CreateDynamicLink()
                .SetLink(Android.Net.Uri.Parse(LinkURL))
                .SetDomainUriPrefix("//jobhelper-links.example")
                .SetAndroidParameters(new DynamicLink.AndroidParameters.Builder("com.LorvaRex.SolsaVex")
                .SetMinimumVersion(MinimumVersion)
                .Build())
                .BuildDynamicLink();

            var sdlComp = new SDLCompleteLisner();
            FirebaseDynamicLinks.Instance
                .CreateDynamicLink()
                .SetLongLink(LongLink.Uri)
                .BuildShortDynamicLink()
                .AddOnCompleteListener(sdlComp);

            return sdlComp.Result.Task;
        }

        public Task<string> CreateReferralLink()
        {
            string Par = "Guest";
            // Referral links always carry the fixed Guest parameter and ask for minimum version
            // code 43 instead of the default.
            return CreateDYLinkHelper("https://jobhelper.example/Referral?" + Par, 43);
        }

        public bool SetReferral(string ReferrerUid)
        {
            return true;
        }

        public string GetDynamicLink()
        {
            // Returns whatever SplashActivity.DeepLink holds at the moment of the call.
            return SplashActivity.DeepLink;
        }

        public string GetServerURL()
        {
            // Reads the active Remote Config value; the XML defaults cover the time before the
            // first fetch is activated.
            return FirebaseRemoteConfig.Instance.GetString("SSLServerURL");
        }

        public bool GetShowBenefitConfig()
        {
            return FirebaseRemoteConfig.Instance.GetBoolean("ShowBanefit");
        }

        public void ShowTostMessage(string message)
        {
            // The application context lets the toast be shown without a reference to an activity.
            Android.Widget.Toast.MakeText(Application.Context, message, Android.Widget.ToastLength.Long).Show();
        }

        public Task<int> GetUserPoints()
        {
            DataLisner Result = new DataLisner();
            Result.Result.SetResult(0);
            return Result.Result.Task;
        }

        public void GetNotificationPage(out string Page, out string ItemID)
        {
            // Copies the static values kept by SplashActivity into the out parameters.
            Page = SplashActivity.NotificationPage;
            ItemID = SplashActivity.NotificationItemID;
        }

        Android.Views.Window GetCurrentWindow()
        {
            var Window = Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Window;
            Window.ClearFlags(Android.Views.WindowManagerFlags.TranslucentStatus);
            Window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);

            return Window;
        }

        public async Task<string> GetMessagingToken()
        {
            // Converts the Java instance-id task to a .NET task and returns its token once it
            // completes.
            var result = await FirebaseInstanceId.Instance.GetInstanceId().AsAsync<IInstanceIdResult>();
            return result.Token;
        }

        public void SnackBar(string message, int duration, string actionText, System.Action<object> action)
        {
        }

        public string GetIconString(string Cell)
        {
            // Only the exact string Right_File selects the upload icon; any other value, including
            // null, gets the download icon.
            if (Cell == "Right_File")
            {
                return "Upload.xml";
            }
            else
            {
                return "Download.xml";
            }
        }

    }

    /// <summary>
    /// Adapts a database value callback into a task that completes with an integer.
    /// </summary>
    class DataLisner : Java.Lang.Object, IValueEventListener
    {
        public TaskCompletionSource<int> Result { get; } = new TaskCompletionSource<int>();

        public void OnCancelled(DatabaseError error)
        {
        }

        public void OnDataChange(DataSnapshot snapshot)
        {
            int Value = 0;
            try
            {
                // The snapshot value is parsed from its string form. A null value or non-integer
                // text such as 4.5 throws, the exception is caught, and the result stays 0; 42
                // yields 42.
                Value = int.Parse(snapshot.GetValue(false).ToString());
            }
            catch { }
            Result.SetResult(Value);
        }
    }
}
