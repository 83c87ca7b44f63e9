/*
 * Runs startup maintenance: it sends a pending error report and refreshes cached data. Each
 * refresh compares a stored last-checked time with a timeout from the configuration. When the
 * timeout has passed, it asks a backend manager whether anything changed, and downloads only when
 * something did. Every manager call runs inside a ManagerAssistant using block, which reports that
 * manager's errors for the duration of the call. The private-data refresh reuses LoginAssistant's
 * silent permanent login rather than a manager of its own.
 */
using Fenrilor.Backend;
using Skeleton.Mobile.Framework.Controls.Assistant;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Error.Forms.ErrorReport;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService.Models;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Fenrilor.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Tools
{
    public static class InitApp
    {
        /// <summary>
        /// Send error report if there is one.
        /// </summary>
        public static async Task<bool> CheckErrorReport(INavigation navigation, EventHandler cancelHandler)
        {
            // The assistant builds an ErrorReportPage through this factory if a report has to be
            // shown on the given navigation stack.
            var factory = new AssistantFactory();
            var manager = new ErrorReportAssistant<ErrorReportPage>(navigation, factory);
            // Writes an error-log record about the assistant's construction before the check runs.
            await ErrorLog.Instance.AddRecord(Skeleton.Mobile.Framework.Error.Log.ErrorTypes.Error, $"manager - {manager != null}", "new ErrorReportAssistant<ErrorReportPage>();", false);
            // The empty string and the cancel handler go straight to the assistant, and its
            // boolean result is returned unchanged.
            return manager.CheckErrorReport(string.Empty, cancelHandler);
        }

        public static async Task CheckForUpdate()
        {
            // One timestamp is taken for the whole pass, so all five checks measure their timeouts
            // against the same moment.
            DateTime now = DateTime.Now;

            // Each check is awaited before the next one starts, so the refreshes run one after
            // another in this fixed order.
            await CheckForUpdatePublicData(now);
            await CheckForUpdateCustomPages(now);
            await CheckForUpdatePrivateData(now);
            await CheckForUpdateNews(now);
            await CheckForUpdateNewsCustomPages(now);
        }

        /// <summary>
        /// Public so callers can force a news refresh and choose whether errors show a dialog;
        /// CheckForUpdate uses neither option.
        /// </summary>
        public static async Task CheckForUpdateNews(DateTime now, bool forceUpdate = false, bool showErrorDialog = false)
        {
            DateTime checkedNews = SettingsManager.Instance.LoadLastCheckedNews();
            var config = await DataManager.GetConfiguration();
            var timeoutNews = config.NewsUpdateTimeout;

            // The difference is a TimeSpan, and the check runs when it reaches the timeout. For
            // example, with a one-hour timeout and a last check at 10:00, a call at 10:30 skips
            // the check, while a call at 11:00 runs it because the comparison is >=. forceUpdate
            // bypasses the timeout entirely.
            if (now - checkedNews >= timeoutNews || forceUpdate)
            {
                NewsManager newsManager = NewsManager.Instance;
                var lang = SettingsManager.Instance.LoadLanguage();

                //check for update
                List<NewsResult> checkResult;
                // A null page, empty loading text and no background-working state keep this call
                // silent. showErrorDialog decides whether errors raise a dialog.
                using (new ManagerAssistant(null, newsManager, string.Empty, false, false, showErrorDialog))
                    checkResult = await newsManager.CheckForUpdateNews(lang);

                //process response... only when there is at least 1 result will we proceed to update
                if (checkResult != null && checkResult.Count > 0)
                {
                    // Picks the newest DateUpdate among the results and ignores those without one.
                    // For example, results dated T and T+2 plus an undated one give T+2. If no
                    // result has a date, DateTime.MinValue is passed on.
                    System.DateTime latestDate = DateTime.MinValue;
                    foreach (var newsResult in checkResult)
                    {
                        if (newsResult.DateUpdate.HasValue)
                        {
                            if (newsResult.DateUpdate.Value > latestDate)
                            {
                                latestDate = newsResult.DateUpdate.Value;
                            }
                        }
                    }

                    // A fresh assistant wraps the download, so the check and the update are
                    // reported as separate operations.
                    using (new ManagerAssistant(null, newsManager, string.Empty, false, false, showErrorDialog))
                        await newsManager.UpdateNews(lang, latestDate);
                }
            }
        }

        /// <summary>
        /// Same timeout and force logic as CheckForUpdateNews, but it has its own last-checked time
        /// and timeout. It also hands the whole result list to the update instead of a single
        /// latest date.
        /// </summary>
        public static async Task CheckForUpdateNewsCustomPages(DateTime now, bool forceUpdate = false, bool showErrorDialog = false)
        {
            DateTime checkedNews = SettingsManager.Instance.LoadLastCheckedNewsCustomPages();
            var config = await DataManager.GetConfiguration();
            var timeoutNews = config.NewsCustomPagesUpdateTimeout;

            if (now - checkedNews >= timeoutNews || forceUpdate)
            {
                NewsManager newsManager = NewsManager.Instance;
                var lang = SettingsManager.Instance.LoadLanguage();

                //check for update
                List<NewsResult> checkResult;
                using (new ManagerAssistant(null, newsManager, string.Empty, false, false, showErrorDialog))
                    checkResult = await newsManager.CheckForUpdateNewsCustomPages(lang);

                //process response... only when there is at least 1 result will we proceed to update
                if (checkResult != null && checkResult.Count > 0)
                {
                    using (new ManagerAssistant(null, newsManager, string.Empty, false, false, showErrorDialog))
                        await newsManager.UpdateNewsCustomPages(lang, checkResult);
                }
            }
        }

        /// <summary>
        /// Not forceable and always called with the default assistant options, so its errors can
        /// raise the assistant's dialogs.
        /// </summary>
        private static async Task CheckForUpdatePublicData(DateTime now)
        {
            // Si no ha pasado el tiempo de actualización, no hacemos nada
            DateTime checkedPublic = SettingsManager.Instance.LoadLastCheckedPublicData();
            var config = await DataManager.GetConfiguration();
            var timeoutPublic = config.PublicUpdateTimeout;

            if (now - checkedPublic >= timeoutPublic)
            {
                DataUpdateManager dataUpdateManager = DataUpdateManager.Instance;

                //check for update
                WSResult wsResult;
                using (new ManagerAssistant(null, dataUpdateManager, string.Empty, false))
                    wsResult = await dataUpdateManager.CheckForUpdatePublicData();

                //Si es null, se habrá grabado un error directamente
                //Si IsChange es false, no hay datos nuevos
                if (wsResult != null && wsResult.IsChange == true)
                {
                    //No debería ser null, pero por si acaso
                    if (wsResult.Date.HasValue)
                    {
                        //Actualizamos los datos
                        using (new ManagerAssistant(null, dataUpdateManager, string.Empty, false))
                        {
                            // The schedule refresh is forced only when UpdatePublicData reports
                            // success, and it still runs inside the same assistant scope.
                            if (await dataUpdateManager.UpdatePublicData(wsResult.Url, wsResult.Date.Value))
                            {
                                //Se han actualizado los datos públicos, luego debemos forzar
                                await DataManager.ForceScheduleDataRefresh();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same timeout-and-check pattern as the news pages, applied to CustomPagesManager in the
        /// current language.
        /// </summary>
        private static async Task CheckForUpdateCustomPages(DateTime now)
        {
            // Si no ha pasado el tiempo de actualización, no hacemos nada
            DateTime checkedCustomPages = SettingsManager.Instance.LoadLastCheckedCustomPages();
            var config = await DataManager.GetConfiguration();
            var timeoutCustomPages = config.CustomPagesUpdateTimeout;

            if (now - checkedCustomPages >= timeoutCustomPages)
            {
                CustomPagesManager customPagesManager = CustomPagesManager.Instance;
                var lang = SettingsManager.Instance.LoadLanguage();

                //check for update
                List<CustomPageResult> checkResult;
                using (new ManagerAssistant(null, customPagesManager, string.Empty, false))
                    checkResult = await customPagesManager.CheckForUpdateCustomPages(lang);

                //process response... only when there is at least 1 result will we proceed to update
                if (checkResult != null && checkResult.Count > 0)
                {
                    using (new ManagerAssistant(null, customPagesManager, string.Empty, false))
                        await customPagesManager.UpdateCustomPages(lang, checkResult);
                }
            }
        }

        /// <summary>
        /// Private data is refreshed through a login rather than a manager download, so nothing
        /// happens for users without a saved account.
        /// </summary>
        private static async Task CheckForUpdatePrivateData(DateTime now)
        {
            // Si no ha pasado el tiempo de actualización, no hacemos nada
            DateTime checkedPrivate = SettingsManager.Instance.LoadLastCheckedPrivateData();
            var config = await DataManager.GetConfiguration();
            var timeoutPrivate = config.PrivateUpdateTimeout;

            if (await UserManager.Instance.IsAccountSaved())
            {
                if (now - checkedPrivate >= timeoutPrivate)
                {
                    // Silent login: no error dialogs, no view model and no background-working
                    // indicator.
                    var loginResult = await LoginAssistant.PermanentLoginForResult(false, null, false);
                    // DataUpdated triggers the same notification and screening refresh that
                    // LoginAssistant performs after its own logins.
                    if (loginResult.DataUpdated)
                    {
                        await NotificationFactory.RefreshNotifications();
                        await AccountPermissionsAssistant.RefreshAccountScreenings();
                    }
                }
            }
        }
    }
}
