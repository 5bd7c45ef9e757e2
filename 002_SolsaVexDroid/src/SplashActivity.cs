using Android.App;
using Android.Content;
using Android.Gms.Extensions;
using Android.OS;
using Firebase.DynamicLinks;
using System.Threading.Tasks;

namespace SolsaVex.Droid
{
    /// <summary>
    /// The launcher. It keeps what the app was opened with (a tapped notification's Page/ItemID
    /// extras, a dynamic link's deep link) in static properties for NativeDependency, then starts
    /// MainActivity. They are set before MainActivity starts because the App constructor already
    /// reads DeepLink.
    /// </summary>
    [Activity(Label = "SolsaVex", Icon = "@drawable/icon", Theme = "@style/MainTheme", MainLauncher = true, NoHistory = true, Exported = true)]
    [IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataScheme = "https", DataHost = "jobhelper.example")]
    public class SplashActivity : Activity
    {
        public static string NotificationPage { get; set; } = "";
        public static string NotificationItemID { get; set; } = "";
        /// <summary>
        /// Never null: DynamicLinkManager calls ToUpper on it.
        /// </summary>
        public static string DeepLink { get; set; } = "";

        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            NotificationPage = Intent.GetStringExtra("Page") ?? "";
            NotificationItemID = Intent.GetStringExtra("ItemID") ?? "";
            DeepLink = await GetDeepLinkAsync();

            StartActivity(new Intent(this, typeof(MainActivity)));
            Finish();
        }

        /// <summary>
        /// An intent without a link, or Firebase not being set up, gives an empty string.
        /// </summary>
        async Task<string> GetDeepLinkAsync()
        {
            try
            {
                var data = await FirebaseDynamicLinks.Instance.GetDynamicLink(Intent).AsAsync<PendingDynamicLinkData>();
                return data?.Link?.ToString() ?? "";
            }
            catch
            {
                return "";
            }
        }
    }
}
