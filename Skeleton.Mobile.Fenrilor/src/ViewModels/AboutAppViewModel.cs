using System.Windows.Input;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// About the app: its name and version, and a way to send an error report by hand.
    /// </summary>
    internal class AboutAppViewModel : ViewModel
    {
        public AboutAppViewModel()
        {
            SendErrorCommand = new Command(SendErrorCommand_Execute);
        }

        public string AppName => Framework.Device.Device.Instance.CurrentAppManager.Name;

        public string AppVersion => Framework.Device.Device.Instance.CurrentAppManager.Version;

        public ICommand SendErrorCommand { get; private set; }

        /// <summary>
        /// Opens the error report page with an empty report, on the current navigation stack.
        /// </summary>
        private void SendErrorCommand_Execute(object obj)
        {
            Framework.Error.Forms.ErrorReport.ErrorReportViewModel.ShowPage<ErrorReportPage>(new AssistantFactory(), RootPage.RootNavigationPage.Navigation);
        }
    }
}
