/*
 * Fetches a festival's public data, custom pages and news from the festival web service through
 * the inherited SendGetRequest. Each call builds a query with the festival key and language code.
 * When an earlier load time is known, it adds that time in round-trip "o" format, escaped with
 * Uri.EscapeDataString, so the service is asked only for newer items. FestivalPublic reads the
 * key, language and last-load time from configuration and settings itself; the other two methods
 * take them as arguments. Every call writes log records before and after the request and returns
 * the reply as received.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Abstract;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Error.Log;

namespace Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService
{
    /// <summary>
    ///  Festival WS
    /// </summary>
    /// <seealso cref="Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Abstract.AbsCheckingWebRepository" />
    internal class FestivalWebRepository : AbsCheckingWebRepository
    {
        #region Body Public

        /// <summary>
        /// Festivals the public.
        /// </summary>
        /// <returns></returns>
        public async Task<WSResult> FestivalPublic()
        {
            // Incremental fetch: a stored last-load time adds Date so only changes since then are
            // requested.
            string festivalKey = BackendConfigurationFactory.FestivalKey;
            // This value is only read; nothing in this class saves a new load time, so each call
            // sends the same Date until the stored value changes.
            DateTime lastLoaded = SettingsManager.Instance.LoadLastLoadedPublicData();
            Language lang = SettingsManager.Instance.LoadLanguage();
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                $"LastLoaded={lastLoaded:o}, Lang={lang.Code}", string.Empty, "FestivalWebRepository.FestivalPublic started");
            // The log shows the time unescaped, while the query carries the escaped form; for
            // example, each colon of the "o" time is sent as %3A.
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                $" methodUrl: FestivalPublic; LastLoaded={lastLoaded:o}, Lang={lang.Code}",
                "FestivalWebRepository.FestivalPublic - SendGetRequest",
                false);
            // DateTime.MinValue means "never loaded" and drops the Date parameter, asking for the
            // full data set.
            WSResult ret = await SendGetRequest<WSResult>("FestivalPublic",
                "?Key=" + festivalKey + "&Lang=" + lang.Code + (lastLoaded == DateTime.MinValue ? string.Empty : "&Date=" + Uri.EscapeDataString(lastLoaded.ToString("o"))));
            // The null-conditional call lets a null reply pass through to the caller instead of
            // throwing while the log text is built.
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App, ret?.ToString(), string.Empty, "FestivalWebRepository.FestivalPublic finished");
            return ret;
        }
        #endregion


        #region Body Custom Pages
        /// <summary>
        /// Festivals the custom pages.
        /// </summary>
        /// <param name="festivalKey">The festival key.</param>
        /// <param name="lastLoadedCustomPages">The last loaded custom pages.</param>
        /// <param name="lang">The language.</param>
        /// <returns></returns>
        public async Task<List<CustomPageResult>> FestivalCustomPages(string festivalKey, DateTime? lastLoadedCustomPages, Language lang)
        {
            // Unlike FestivalPublic, the key, language and last-load time all come from the caller
            // here.
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                $"DateUpdate={lastLoadedCustomPages?.ToString("o") ?? "null"}, Lang={lang.Code}", string.Empty,
                "FestivalWebRepository.FestivalCustomPages started");
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                $" methodUrl: custompage; DateUpdate={lastLoadedCustomPages?.ToString("o") ?? "null"}, Lang={lang.Code}",
                "FestivalWebRepository.FestivalCustomPages - SendGetRequest", false);
            // Both branches below assign ret; they differ only in whether DateUpdate is added.
            List<CustomPageResult> ret;
            // Both null and DateTime.MinValue mean "never loaded" and request every page.
            if (lastLoadedCustomPages.HasValue && lastLoadedCustomPages.Value != DateTime.MinValue)
            {
                // This endpoint takes the time as DateUpdate, not the Date name used by
                // FestivalPublic.
                ret = await SendGetRequest<List<CustomPageResult>>("custompage",
                "?Key=" + festivalKey + "&Lang=" + lang.Code + "&DateUpdate=" + Uri.EscapeDataString(lastLoadedCustomPages.Value.ToString("o")));
            }
            else
            {
                ret = await SendGetRequest<List<CustomPageResult>>("custompage",
                "?Key=" + festivalKey + "&Lang=" + lang.Code);
            }
            // For a list, ToString yields the type name, so this record marks the end of the call
            // but not how many pages arrived.
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App, ret?.ToString(), string.Empty, "FestivalWebRepository.FestivalCustomPages finished");
            return ret;
        }
        #endregion

        #region Body News
        /// <summary>
        ///     Festivals the news.
        /// </summary>
        /// <param name="festivalKey">The festival key.</param>
        /// <param name="lastLoadedNews">The last loaded news.</param>
        /// <param name="lang">The language.</param>
        /// <returns></returns>
        public async Task<List<NewsResult>> FestivalNews(string festivalKey, DateTime? lastLoadedNews, Language lang)
        {
            // These two records are tagged NewsWebRepository, while the finish record below is
            // tagged FestivalWebRepository, so one call's entries appear under both names.
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                $"LastLoaded={lastLoadedNews?.ToString("o") ?? "null"}, Lang={lang.Code}", string.Empty, "NewsWebRepository.FestivalNews started");
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App,
                $" methodUrl: News; DateUpdate={lastLoadedNews?.ToString("o") ?? "null"}, Lang={lang.Code}",
                "NewsWebRepository.FestivalNews - SendGetRequest", false);
            List<NewsResult> ret;
            // Both null and DateTime.MinValue request all news; otherwise DateUpdate limits the
            // reply to newer items.
            if (lastLoadedNews.HasValue && lastLoadedNews.Value != DateTime.MinValue)
            {
                // DateUpdate is placed before Lang here; the parameters are the same as in the
                // custom-page call.
                ret = await SendGetRequest<List<NewsResult>>("news",
                    "?Key=" + festivalKey + "&DateUpdate=" + Uri.EscapeDataString(lastLoadedNews.Value.ToString("o")) + "&Lang=" + lang.Code);
            }
            else
            {
                ret = await SendGetRequest<List<NewsResult>>("news",
                    "?Key=" + festivalKey + "&Lang=" + lang.Code);
            }
            // As with custom pages, a null reply is logged without throwing and is returned to the
            // caller unchanged.
            ErrorLog.Instance.StartAddRecord(ErrorTypes.App, ret?.ToString(), string.Empty, "FestivalWebRepository.FestivalNews finished");
            return ret;
        }

        #endregion
    }
}
