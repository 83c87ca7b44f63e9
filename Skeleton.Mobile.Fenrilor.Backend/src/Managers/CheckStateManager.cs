/*
 * Asks the remote service for the app state in the saved language and caches each answer in device
 * settings. When the call fails, the last cached state for the same app version is used instead.
 * CanAccessWebService combines that state with a static override and login and platform rules to
 * allow or block web access. CheckFestivalYear clears cached data whenever the year part of the
 * app version differs from the stored one.
 */
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.WebService;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Data.Models.Exceptions;
using Skeleton.Mobile.Framework.Device;
using System;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.Backend.Managers
{
    public class CheckStateManager : AbsManager
    {
        /// <summary>
        /// Static, so it is shared by every instance. When true, CanAccessWebService still runs
        /// CheckState, which refreshes the cache, but then always allows access.
        /// </summary>
        public static bool CanAccessWSWithBlocking { get; set; }

        private const string ShowPageKey = "Fenrilor.CheckState.ShowPage";
        private const string IsUpdateKey = "Fenrilor.CheckState.IsUpdateKey";
        private const string IsContinueKey = "Fenrilor.CheckState.IsContinueKey";
        private const string MessageKey = "Fenrilor.CheckState.MessageKey";
        private const string StateKey = "Fenrilor.CheckState.StateVersion";
        private const string DateSavedKey = "Fenrilor.CheckState.DateSavedKey";
        private const string FestivalYearKey = "Fenrilor.CheckState.FestivalYearKey";

        /// <summary>
        /// Returns null on exception.
        /// </summary>
        /// <returns></returns>
        public async Task<AppState> CheckState()
        {
            var webrepository = new CheckStateWebRepository();
            try
            {
                var result = await webrepository.CheckState(SettingsManager.Instance.LoadLanguage());
                // A service code marks an error and is thrown as ServiceUnavailableException so it
                // takes the same catch path. Otherwise missing flags become false and a null
                // message becomes an empty string.
                if (!result.Code.HasValue)
                {

                    var state = new AppState
                    {
                        ShowPage = result.ShowPage.GetValueOrDefault(),
                        IsUpdate = result.IsUpdate.GetValueOrDefault(),
                        IsContinue = result.IsContinue.GetValueOrDefault(),
                        Message = result.Message ?? "",
                        DateSaved = DateTime.Now
                    };

                    CheckStateToSettings(state);
                    return state;
                }
                else
                {
                    throw new ServiceUnavailableException($"{result.Code} - {result.Message}");
                }
            }
            catch (Exception e)
            {
                // Every failure returns null so callers can fall back to CheckStateFromSettings.
                await HandleException(e, false);
                return null;
            }
        }

        public async Task CheckFestivalYear()
        {
            bool update = true;
            int actualYear = 0;
            string version = Device.Instance.CurrentAppManager.Version;
            // The second dot-separated part of the version is taken as the year. For example,
            // "1.2017.3" gives 2017.
            if (version != null && int.TryParse(version.Split('.')[1], out actualYear))
            {
                // 2016 is used when no year has been stored yet.
                int storedYear = Device.Instance.Settings.GetVariable<int>(string.Concat(FestivalYearKey), 2016);
                if (storedYear == actualYear)
                {
                    update = false;
                }
            }
            // A null or non-numeric version leaves update true and actualYear 0, so data is
            // cleared and 0 is stored.
            if (update)
            {
                await DataManager.ClearData();
                Device.Instance.Settings.SetVariable(actualYear, FestivalYearKey);
            }
        }

        public async Task<bool> CanAccessWebService()
        {
            var state = await CheckState();
            
            if (state == null) 
                state = CheckStateFromSettings();
            
            // The state is still fetched and cached first, so the override only skips the decision
            // below.
            if (CanAccessWSWithBlocking)
                return true;

            if (state != null)
            {
                // Access is blocked only when the page must be shown, IsContinue is false, and
                // either login is due or the platform is not Android. A missing state allows
                // access.
                if (state.ShowPage)
                {
                    if (LoginConfig.IsTimeToShowLogin || Device.Instance.RuntimePlatform != RuntimePlatform.Android)
                    {
                        if (!state.IsContinue)
                            return false;
                    }
                }
            }

            return true;
        }

        public AppState CheckStateFromSettings()
        {
            // The flag key includes the app version, so a cache written by another version is
            // ignored even though the field keys below carry no version.
            bool isOk =
                Device.Instance.Settings.GetVariable(string.Concat(StateKey,
                        Device.Instance.CurrentAppManager.Version),
                    false);
            if (isOk)
            {
                return new AppState()
                {
                    ShowPage = Device.Instance.Settings.GetVariable(ShowPageKey, false),
                    IsUpdate = Device.Instance.Settings.GetVariable(IsUpdateKey, false),
                    IsContinue = Device.Instance.Settings.GetVariable(IsContinueKey, false),
                    Message = Device.Instance.Settings.GetVariable(MessageKey, ""),
                    DateSaved = Device.Instance.Settings.GetVariable(DateSavedKey, DateTime.MinValue)
                };
            }

            return null;
        }


        /// <summary>
        /// Sets the version-tagged flag that CheckStateFromSettings requires, then stores each
        /// field under its own key.
        /// </summary>
        private void CheckStateToSettings(AppState state)
        {
            if (state != null)
            {
                Device.Instance.Settings.SetVariable(true,
                    string.Concat(StateKey, Device.Instance.CurrentAppManager.Version));
                Device.Instance.Settings.SetVariable(state.ShowPage, ShowPageKey);
                Device.Instance.Settings.SetVariable(state.IsUpdate, IsUpdateKey);
                Device.Instance.Settings.SetVariable(state.IsContinue, IsContinueKey);
                Device.Instance.Settings.SetVariable(state.Message, MessageKey);
                Device.Instance.Settings.SetVariable(state.DateSaved, DateSavedKey);
            }
        }
    }
}
