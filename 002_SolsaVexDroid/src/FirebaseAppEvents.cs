/*
 * Implements IAppEvents for Android. The assembly attribute registers it with the Xamarin.Forms
 * DependencyService so shared code can resolve it. Most methods pack their arguments into a Bundle
 * under Firebase's standard parameter keys and log the matching event through one
 * FirebaseAnalytics instance; the tutorial events send no parameters. Screen views are reported as
 * the current screen rather than as an event.
 */
using Android.OS;
using Firebase.Analytics;
using Plugin.CurrentActivity;
using SolsaVex.QuavoVo;

[assembly: Xamarin.Forms.Dependency(typeof(SolsaVex.Droid.FirebaseAppEvents))]

namespace SolsaVex.Droid
{
    /// <summary>
    /// Logs the shared code's analytics events to Firebase Analytics.
    /// </summary>
    public class FirebaseAppEvents : IAppEvents
    {
        /// <summary>
        /// Obtained once per instance from the application context; only screen views need an
        /// activity.
        /// </summary>
        readonly FirebaseAnalytics m_Analytics = FirebaseAnalytics.GetInstance(Android.App.Application.Context);

        /// <summary>
        /// Screen names are set on the current activity, so this must run on the main thread, as
        /// the page constructors that call it do.
        /// </summary>
        public void LogScreenviews(string ScreenName)
        {
            // The screen class override is null, so Firebase records the activity's own class.
            m_Analytics.SetCurrentScreen(CrossCurrentActivity.Current.Activity, ScreenName, null);
        }

        public void LogSearchEvent(string SearchTerm)
        {
            var Params = new Bundle();
            Params.PutString(FirebaseAnalytics.Param.SearchTerm, SearchTerm);
            m_Analytics.LogEvent(FirebaseAnalytics.Event.Search, Params);
        }

        public void LogViewItemList(string CatagoryName)
        {
            var Params = new Bundle();
            Params.PutString(FirebaseAnalytics.Param.ItemCategory, CatagoryName);
            m_Analytics.LogEvent(FirebaseAnalytics.Event.ViewItemList, Params);
        }

        public void LogShareEvent(string ContetType, string ItemID)
        {
            var Params = new Bundle();
            Params.PutString(FirebaseAnalytics.Param.ContentType, ContetType);
            Params.PutString(FirebaseAnalytics.Param.ItemId, ItemID);
            m_Analytics.LogEvent(FirebaseAnalytics.Event.Share, Params);
        }

        /// <summary>
        /// "user_engagement" is reserved by Firebase, so the minutes go out under an event of
        /// the app's own.
        /// </summary>
        public void LogUserEngagementEvent(double EnggementTime)
        {
            var Params = new Bundle();
            // Stored under the standard value parameter as a double, for example 2.5 for two and a
            // half minutes.
            Params.PutDouble(FirebaseAnalytics.Param.Value, EnggementTime);
            m_Analytics.LogEvent("app_engagement", Params);
        }

        public void LogTutorialBegin()
        {
            // Null parameters: this standard event carries no details here.
            m_Analytics.LogEvent(FirebaseAnalytics.Event.TutorialBegin, null);
        }

        public void LogSelectContentEvent(string ContetType, string Item)
        {
            var Params = new Bundle();
            Params.PutString(FirebaseAnalytics.Param.ContentType, ContetType);
            // The item text goes under the item ID key, as in LogShareEvent.
            Params.PutString(FirebaseAnalytics.Param.ItemId, Item);
            m_Analytics.LogEvent(FirebaseAnalytics.Event.SelectContent, Params);
        }

        public void LogTutorialComplete()
        {
            m_Analytics.LogEvent(FirebaseAnalytics.Event.TutorialComplete, null);
        }

        public void LogViewSearchResultEvent(string SearchTerm)
        {
            var Params = new Bundle();
            // Uses the same search-term key as LogSearchEvent but reports the event as viewing the
            // results.
            Params.PutString(FirebaseAnalytics.Param.SearchTerm, SearchTerm);
            m_Analytics.LogEvent(FirebaseAnalytics.Event.ViewSearchResults, Params);
        }
    }
}
