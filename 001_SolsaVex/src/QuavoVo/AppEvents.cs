/*
 * Passes each analytics call straight to the platform implementation of IAppEvents. That
 * implementation is resolved through DependencyService when the shared Instance is created.
 * Callers use Instance instead of resolving the service themselves.
 */
using System;
using Xamarin.Forms;

namespace SolsaVex.QuavoVo
{
    /// <summary>
    /// Forwards every analytics event to the platform's IAppEvents, the way PlatformD forwards
    /// INativeDependency.
    /// </summary>
    public class AppEvents : IAppEvents
    {
        public static AppEvents Instance = new AppEvents();
        /// <summary>
        /// Resolved once, when this object is built, so a platform registration made later is not
        /// seen by this instance.
        /// </summary>
        private IAppEvents m_AppEvents = DependencyService.Get<IAppEvents>();

        public void LogScreenviews(string ScreenName)
        {
            m_AppEvents.LogScreenviews(ScreenName);
        }

        public void LogSearchEvent(string SearchTerm)
        {
            m_AppEvents.LogSearchEvent(SearchTerm);
        }

        public void LogViewItemList(string CatagoryName)
        {
            m_AppEvents.LogViewItemList(CatagoryName);
        }

        public void LogShareEvent(String ContetType, String ItemID)
        {
            m_AppEvents.LogShareEvent(ContetType, ItemID);
        }

        public void LogUserEngagementEvent(double EnggementTime)
        {
            m_AppEvents.LogUserEngagementEvent(EnggementTime);
        }

        public void LogTutorialBegin()
        {
            m_AppEvents.LogTutorialBegin();
        }

        public void LogSelectContentEvent(String ContetType, string Item)
        {
            m_AppEvents.LogSelectContentEvent(ContetType, Item);
        }

        public void LogTutorialComplete()
        {
            m_AppEvents.LogTutorialComplete();
        }

        public void LogViewSearchResultEvent(string SearchTerm)
        {
            m_AppEvents.LogViewSearchResultEvent(SearchTerm);
        }
    }
}
