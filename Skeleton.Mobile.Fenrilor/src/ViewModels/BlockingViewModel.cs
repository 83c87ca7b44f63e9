using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Framework.Controls.Forms.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// The server's message shown instead of the app, with the buttons the server allows: go on
    /// into the app, or update it in the store.
    /// </summary>
    internal class BlockingViewModel : ViewModel
    {
        private const int NumberOfTapsRequired = 5;
        private const int ToleranceInMs = 1000;

        private readonly NavigationBundle bundle;
        private DateTime? lastTap;
        private int numberOfTaps;

        public BlockingViewModel(NavigationBundle bundle, bool showContinue, bool showUpdate, string message)
        {
            this.bundle = bundle;
            ShowContinue = showContinue;
            ShowUpdate = showUpdate;
            Message = message;

            ContinueCommand = new SafetyCommand(ContinueCommand_Execute);
            UpdateCommand = new Command(UpdateCommand_Execute);
            VersionTapCommand = new Command(VersionTapCommand_Execute);
        }

        public string Message { get; }

        public bool ShowContinue { get; }

        public bool ShowUpdate { get; }

        public string AppVersion => Framework.Device.Device.Instance.CurrentAppManager.Version;

        public ICommand ContinueCommand { get; private set; }

        /// <summary>
        /// Goes on into the app, with the bundle the app was started with.
        /// </summary>
        private async Task ContinueCommand_Execute(object obj)
        {
            await (Application.Current as App).StartNavigation(bundle);
        }

        public ICommand UpdateCommand { get; private set; }

        private void UpdateCommand_Execute(object obj)
        {
            DependencyService.Get<IStoreLinker>()?.OpenStoreOnThis();
        }

        public ICommand VersionTapCommand { get; private set; }

        /// <summary>
        /// Five taps on the version, each within a second of the one before, open the maintenance
        /// page, as five taps on the menu logo do.
        /// </summary>
        private async void VersionTapCommand_Execute(object obj)
        {
            if (lastTap == null || (DateTime.Now - lastTap.Value).TotalMilliseconds >= ToleranceInMs)
            {
                numberOfTaps = 1;
                lastTap = DateTime.Now;
            }
            else if (numberOfTaps == NumberOfTapsRequired - 1)
            {
                numberOfTaps = 0;
                lastTap = null;
                await Application.Current.MainPage.Navigation.PushModalAsync(new MaintenancePage(new FenrilorConfigurationFactory()));
            }
            else
            {
                numberOfTaps++;
                lastTap = DateTime.Now;
            }
        }
    }
}
