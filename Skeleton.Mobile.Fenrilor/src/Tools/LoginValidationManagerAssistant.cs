/*
 * Specializes ManagerAssistant for login. A validation error from the manager shows a two-button
 * dialog that either dismisses it or opens the configured visitor page.
 */
using Skeleton.Mobile.Framework.Controls.Assistant;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Data.Models.Exceptions;
using Xamarin.Essentials;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using System;

namespace Skeleton.Mobile.Fenrilor.Tools
{
    internal class LoginValidationManagerAssistant : ManagerAssistant
    {
        /// <summary>
        /// Passes every option unchanged to ManagerAssistant; only the handling of validation
        /// errors differs.
        /// </summary>
        public LoginValidationManagerAssistant(IBackgroundPage page, IManager manager, string loadingText, bool startPageBackgroundWorking = true, bool finishAfterError = false, bool showDialogAfterError = true, bool showDialogAfterNetworkError = true)
            : base(page, manager, loadingText, startPageBackgroundWorking, finishAfterError, showDialogAfterError, showDialogAfterNetworkError)
        {

        }

        /// <summary>
        /// Overrides the base handling of ValidationException and shows the exception's own message
        /// as the dialog text.
        /// </summary>
        protected override void Manager_ValidationError(object sender, ValidationException e)
        {
            // The OK button needs no action beyond closing the dialog.
            EventHandler handleOkClicked = (eventSender, args) =>
            {
                return;
            };

            // The configuration is fetched when the button is clicked. Its UrlVisitorPage is then
            // opened through Xamarin.Essentials Launcher, outside the app.
            EventHandler handleVisitorPageClicked = async (eventSender, args) =>
            {
                var config = await DataManager.GetConfiguration();
                await Launcher.OpenAsync(new Uri(config.UrlVisitorPage));
            };

            Device.Instance.Dialogs.ShowDialog("ErrorReport_InputNotValidTitle".LocalizeResx(), e.Message, "Ok".LocalizeResx(), "Login_VisitorPage".LocalizeResx(), handleOkClicked, handleVisitorPageClicked);
        }
    }
}
