/*
 * Event-logging contract: implementers record screen views, searches, search results, list views,
 * shares, content selection, engagement time, and the start and finish of the tutorial.
 */
using System;

namespace SolsaVex.QuavoVo
{
    public interface IAppEvents
    {
        void LogScreenviews(string ScreenName);

        void LogSearchEvent(string SearchTerm);

        void LogViewItemList(string CatagoryName);

        void LogShareEvent(String ContetType,String ItemID);

        void LogUserEngagementEvent(double EnggementTime);

        void LogTutorialBegin();

        void LogSelectContentEvent(String ContetType, string Item);

        void LogTutorialComplete();

        void LogViewSearchResultEvent(string SearchTerm);
    }
}
