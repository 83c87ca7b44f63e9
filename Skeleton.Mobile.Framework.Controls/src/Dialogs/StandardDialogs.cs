using System;
using Skeleton.Mobile.Framework.Data.Localization;
using Skeleton.Mobile.Framework.Controls.Resources;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Framework.Controls.Dialogs
{
    /// <summary>
    /// Representuje statické vlastnosti standardních dialogů
    /// </summary>
    public static class StandardDialogs
    {
        #region Methods

        /// <summary>
        /// Zobrazí dialog s dotazem na odeslání chyby
        /// </summary>
        /// <param name="sendButton">Výchozí tlačítko.</param>
        /// <param name="dontSendButton">Tlačítko pro zrušení odeslání.</param>
        /// <param name="errorDesription">Popis chyby.</param>
        public static void ShowSendErrorDialog(EventHandler sendButton, EventHandler dontSendButton, string errorDesription, bool isSingleton)
        {
            // The dialog service is taken from the device singleton on every call, so it must be
            // initialised before any error is reported.
            IDialogs dialogs = Device.Device.Instance.Dialogs;

            string title = "SendErrorDialog_Title".LocalizeDataResx();
            // The localized lead text and the caller's description are joined by a newline with a
            // space on each side; a null description just leaves the lead text.
            string message = "SendErrorDialog_Message".LocalizeDataResx() + " \n " + errorDesription;

            string positiveButton = "SendErrorDialog_Send".LocalizeDataResx();
            string negativeButton = "SendErrorDialog_DontSend".LocalizeDataResx();

            // No third button handler is passed; isSingleton is passed through unchanged to the
            // dialog service.
            dialogs.ShowDialog(title, message, positiveButton, negativeButton, sendButton, dontSendButton, null, isSingleton);
        }

        #endregion
    }
}
