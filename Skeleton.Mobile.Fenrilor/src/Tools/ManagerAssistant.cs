/*
 * Binds the framework's AbsReportManagerAssistant to this app's ErrorReportPage. It supplies the
 * navigation stack, the assistant factory and resx localization for warnings. The rest of the app
 * uses it as a using-scoped wrapper around manager calls.
 */
using Skeleton.Mobile.Framework.Error.Forms.Tools;
using Skeleton.Mobile.Framework.Tools;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Framework.Controls.Assistant;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Data.Models.Exceptions;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Tools
{
    internal class ManagerAssistant : AbsReportManagerAssistant<ErrorReportPage>
    {
        /// <summary>
        /// All options go straight to the base class. Callers mostly pass a null page and disable
        /// background working for silent operations.
        /// </summary>
        public ManagerAssistant(IBackgroundPage page, IManager manager = null, string loadingText = "", bool startPageBackgroundWorking = true, bool finishAfterError = false, bool showDialogAfterError = true, bool showDialogAfterNetworkError = true)
            : base(page, manager, loadingText, startPageBackgroundWorking, finishAfterError, showDialogAfterError, showDialogAfterNetworkError)
        {

        }

        protected override INavigation Navigation
        {
            get
            {
                // Prefers the root navigation page's stack and falls back to the application's
                // main page while that root page is not yet available.
                return  (RootPage.RootNavigationPage != null) ? RootPage.RootNavigationPage.Navigation : (Application.Current as App).MainPage.Navigation;
            }
        }

        /// <summary>
        /// Each call returns a new AssistantFactory.
        /// </summary>
        public override IManagerAssistantFactory CreateFactoryInstance()
        {
            return new AssistantFactory();
        }

        /// <summary>
        /// Warning titles and messages arrive as resource keys and are resolved with LocalizeResx.
        /// </summary>
        protected override string LocalizeWarningTitle(string resourceKey)
        {
            return resourceKey.LocalizeResx();
        }
        protected override string LocalizeWarningMessage(string resourceKey)
        {
            return resourceKey.LocalizeResx();
        }

        /// <summary>
        /// Left empty, so this assistant takes no action of its own when a UserLoggedOutException
        /// is reported.
        /// </summary>
        protected override void HandleLoggedOut(UserLoggedOutException e)
        {
        }
    }
}
