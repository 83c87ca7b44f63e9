/*
 * Runs the startup sequence behind the splash screen and then hands control to the app's
 * navigation or to a blocking page. CheckData starts the ad delay timer first, so the ad time
 * overlaps the loading work. Under a ManagerAssistant it then checks the festival year, copies
 * files, initializes the database and logs in offline, in that order. Next it resolves the app
 * state, from saved settings first and then from the server when needed. After waiting for the
 * delay it picks the next page. The update check runs last, outside the assistant block.
 */
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Views;
using System;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;


namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    internal class SplashScreenViewModel : BackgroundViewModel
    {
        private NavigationBundle navigationBundle;
        private INavigation navigation;

        public SplashScreenViewModel(NavigationBundle navigationBundle, INavigation navigation)
        {
            this.navigationBundle = navigationBundle;
            this.navigation = navigation;
        }

        public async Task CheckData()
        {
            AppState appState = null;

            // Task.Delay takes milliseconds, so without an ad the wait is only 1 ms and does not
            // hold the splash screen back.
            var delayTime = BackendConfigurationFactory.ShowAd ? BackendConfigurationFactory.AdDisplayTime : 1; //Correct time if ad was set to false

            // The delay starts before the loading work, so the splash lasts about max(ad time,
            // load time) rather than their sum; for example, a 3000 ms ad with 1200 ms of loading
            // waits about 3000 ms in total.
            var delayTask = Task.Delay(delayTime);

            var manager = new CheckStateManager(); 
            using (new ManagerAssistant(this, manager, StringExtensions.LocalizeResx("Application_Loading"), !BackendConfigurationFactory.ShowAd))
            {
                await manager.CheckFestivalYear();

                await DataManager.CopyFilesToInternalStorage();
                await Database.InitializeDatabase();

                await LoginAssistant.PermanentOfflineLogin(true, this, true);

                // CancelHandler is passed along so that cancelling the error report flow restarts
                // the whole of CheckData; when this returns false, no page is chosen here and only
                // the update check below still runs.
                if (await InitApp.CheckErrorReport(navigation, CancelHandler))
                {
                    appState = manager.CheckStateFromSettings();

                    // The saved state is refreshed from the server when it is missing, asks for a
                    // page, or is old; a null server response keeps the saved state, which can
                    // still be null.
                    if (appState == null || appState.ShowPage || appState.IsOld())
                    {
                        var response = await manager.CheckState();
                        if (response != null)
                        {
                            appState = response;
                        }
                    }
                    
                    await delayTask;

                    // On iOS the blocking check only applies when LoginConfig says it is time to
                    // show the login; on other platforms ShowPage alone decides.
                    if (appState?.ShowPage == true && (LoginConfig.IsTimeToShowLogin || Device.RuntimePlatform != Device.iOS))
                    {
                        if (navigationBundle != null && appState.IsContinue)
                        {
                            await (Application.Current as App).StartNavigation(navigationBundle);
                        }
                        else
                        {
                            // Setting MainPage replaces the root page, so it is marshalled onto
                            // the UI thread.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                (Application.Current as App).MainPage = new BlockingPage(navigationBundle, appState.IsContinue, appState.IsUpdate, appState.Message);
                            });
                        }
                    }
                    else
                    {
                        await (Application.Current as App).StartNavigation(navigationBundle);
                    }
                }
            }

            await InitApp.CheckForUpdate();
        }

        /// <summary>
        /// Event handlers have to return void, so this wrapper is async void and re-runs CheckData.
        /// </summary>
        private async void CancelHandler(object sender, EventArgs e)
        {
            await CheckData();
        }

        public bool IsActivityIndicatorVisible
        {
            get
            {
                return BackendConfigurationFactory.ShowLoadingOnAd;
            }
        }

        public bool IsAdVisible
        {
            get
            {
                return BackendConfigurationFactory.ShowAd;
            }
        }
    }
}
