/*
 * Backs a form that sends a subject and a message to one listed person. SendCommand runs
 * Send_Clicked, which checks that both fields are non-empty and sends them through
 * WhoIsHereManager while a sending text is shown. On success it logs an analytics event, pops the
 * current page and then shows a toast.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    internal class WhoIsHereMessageViewModel : CancellationViewModel
    {
        private PersonHere personHere;
        private string subject;
        private string messageText;
        public WhoIsHereMessageViewModel(PersonHere personHere)
        {
            this.personHere = personHere;

            SendCommand = new Command(Send_Clicked);
        }

        public string Recipient { get { return personHere.Name; } }

        public string Subject 
        {
            get { return subject; }
            set
            {
                // The change notification fires only when the value actually differs.
                if (subject != value)
                {
                    subject = value;
                    OnPropertyChanged("Subject");
                }
            }
        }

        public string MessageText
        {
            get { return messageText; }
            set
            {
                if (messageText != value)
                {
                    messageText = value;
                    OnPropertyChanged("MessageText");
                }
            }
        }

        public ICommand SendCommand { get; private set; }
        private async void Send_Clicked()
        {
            if (IsValidMessage())
            {
                if (await SendMessage())
                {
                    DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("WhoIsHere_MessageSent");

                    // The page is popped only after the send reports success, so a failed send
                    // leaves the form open with its text.
                    await Views.RootPage.RootNavigationPage.PopAsync();

                    Tools.Notifications.ToastNotification.Notify(StringExtensions.LocalizeResx("WhoIsHereMessage_Sent"));
                }
            }
        }

        private bool IsValidMessage()
        {
            // A null or empty subject or text fails; the validation dialog is shown without
            // waiting, and false is returned at once.
            if (!string.IsNullOrEmpty(subject) && !string.IsNullOrEmpty(messageText))
            {
                return true;
            }

            Skeleton.Mobile.Framework.Device.Device.Instance.Dialogs.ShowDialog(StringExtensions.LocalizeResx("ValidationTitle"), StringExtensions.LocalizeResx("WhoIsHereMessage_ValidationMessage"), (sender, e) => { });
            return false;
        }

        private async Task<bool> SendMessage()
        {
            WhoIsHereManager whoIsHereManager = new WhoIsHereManager();
            // The assistant shows no error dialog; the manager's boolean becomes the send result.
            using (new ManagerAssistant(this, whoIsHereManager, StringExtensions.LocalizeResx("WhoIsHereMessage_Sending"), showDialogAfterError: false))
            {
                return await whoIsHereManager.SendNewMessage(personHere.Id, Subject, MessageText);
            }
        }
    }
}
