/*
 * Drives AbsManagerAssistant through a manager's HandleException and checks what the user and page
 * see. That covers the dialog's title, message and buttons from the localized texts, the events
 * raised, and the order of busy, reset and close calls on the page. Page records each
 * IBackgroundPage and IErrorDialogListener call as a string, Manager exposes the protected
 * HandleException, and Assistant keeps the exception it was asked to report. Answers are given
 * through the test host's Dialogs, so the code behind each button is checked after Answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Host.Phone;
using Skeleton.Mobile.Framework.Controls.Assistant;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Data.Models.Exceptions;
using Skeleton.Mobile.Framework.Data.WebRepositories.SkeletonWebService;
using Xunit;

namespace Fenrilor.Tests.Controls
{
    public class ManagerAssistantTests
    {
        private class Page : IBackgroundPage, IErrorDialogListener
        {
            public readonly List<string> Calls = new List<string>();

            public bool IsActive => true;

            /// <summary>
            /// TrimEnd drops the trailing space when the loading text is empty, so that case is
            /// recorded as "busy False".
            /// </summary>
            public void SetBackgroundWorking(bool isInBackgroundWorking, string loadingText = "") => Calls.Add($"busy {isInBackgroundWorking} {loadingText}".TrimEnd());

            public void ResetAllProgressReport() => Calls.Add("reset");

            public void ClosePage() => Calls.Add("close");

            public void OnErrorDialogClosed() => Calls.Add("closed");
        }

        private class Manager : AbsManager
        {
            /// <summary>
            /// Exposes the protected HandleException so a test can push an exception through the
            /// manager to its assistant.
            /// </summary>
            public Task Fail(Exception ex) => HandleException(ex, true);
        }

        private class Assistant : AbsManagerAssistant
        {
            public Exception Reported;

            public Assistant(IBackgroundPage page, IManager manager, string loadingText, bool finishAfterError)
                : base(page, manager, loadingText, finishAfterError: finishAfterError)
            {
            }

            public override IManagerAssistantFactory CreateFactoryInstance() => null;

            protected override void SendReport(Exception ex) => Reported = ex;

            protected override void HandleLoggedOut(UserLoggedOutException e)
            {
            }
        }

        /// <summary>
        /// Sets Device.Instance, which the assistant's texts need.
        /// </summary>
        private static Dialogs Dialogs => (Dialogs)TestHost.Device.Dialogs;

        [Fact]
        public async Task UnknownErrorOffersTheReportOfItsException()
        {
            Dialogs dialogs = Dialogs;
            var page = new Page();
            var manager = new Manager();
            var boom = new InvalidOperationException("boom");
            string occured = null;

            Assistant assistant;
            // The assistant is disposed when the block ends, while the dialog stays open and is
            // answered later, and that answer still reaches the assistant.
            using (assistant = new Assistant(page, manager, "Loading", false))
            {
                assistant.ErrorOccured += (s, message) => occured = message;
                await manager.Fail(boom);
            }

            PendingDialog dialog = dialogs.Open.Last();
            Assert.Equal("Naleznuta neočekávaná chyba", dialog.Title);
            // The message has a fixed prefix, a newline and the error text with the exception's
            // message in parentheses, while ErrorOccured gets only the error text.
            Assert.Equal("Prosím kontaktujte odborníky firmy \n Došlo k operaci, která skončila neočekávanou chybou. (boom)", dialog.Message);
            Assert.Equal(new[] { "Odeslat", "Neodesílat" }, dialog.Buttons);
            Assert.Equal("Došlo k operaci, která skončila neočekávanou chybou. (boom)", occured);
            // Order matters: busy with the loading text, then reset, then idle.
            Assert.Equal(new[] { "busy True Loading", "reset", "busy False" }, page.Calls);

            // Button 0 is the first button, and answering it sends the report.
            dialogs.Answer(0);
            Assert.Same(boom, assistant.Reported);
        }

        [Fact]
        public async Task ValidationErrorShowsItsMessagesAndClosesThePageWhenDismissed()
        {
            Dialogs dialogs = Dialogs;
            var page = new Page();
            var manager = new Manager();
            bool closed = false;

            Assistant assistant;
            using (assistant = new Assistant(page, manager, string.Empty, true))
            {
                assistant.ErrorMessageClosed += (s, e) => closed = true;
                // Each ValidateMessage's DisplayName becomes one line of the dialog message, and
                // the lines are joined by a newline.
                await manager.Fail(new ValidationException(new ValidateMessage { DisplayName = "Name is empty" }, new ValidateMessage { DisplayName = "E-mail is wrong" }));
            }

            PendingDialog dialog = dialogs.Open.Last();
            Assert.Equal("Ukládání nebo synchronizace selhala.", dialog.Title);
            Assert.Equal("Name is empty\nE-mail is wrong", dialog.Message);
            Assert.Equal(new[] { "OK" }, dialog.Buttons);

            dialogs.Answer(0);
            // A validation error sends no report.
            Assert.Null(assistant.Reported);
            Assert.True(closed);
            // With an empty loading text there is no reset call, and dismissing the dialog closes
            // the page before the closed-dialog callback.
            Assert.Equal(new[] { "busy True", "busy False", "close", "closed" }, page.Calls);
        }
    }
}
