/*
 * Contract for platform dialogs: alerts answered through callbacks or awaited tasks, error and
 * entry dialogs, toasts, action sheets and text sharing. Callback overloads take EventHandler
 * arguments, while Task overloads return a DialogResult or EntryDialogResult. Many members accept
 * an optional button text color and an isSingleton flag.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Framework.Device.Tools
{
	public interface IDialogs
    {
		/// <summary>
		/// Callback form; the two handlers match the positive and negative button texts.
		/// </summary>
		void ShowDialog(string title, string message, string positiveButtonText, string negativeButtonText, EventHandler positiveButton, EventHandler negativeButton, Color? buttonTextColor = null, bool isSingleton = false);

		/// <summary>
		/// Awaitable form of the same two-button dialog, reporting the button as a DialogResult.
		/// </summary>
		Task<DialogResult> ShowDialog(string title, string message, string positiveButtonText, string negativeButtonText, Color? buttonTextColor = null, bool isSingleton = false);

        void ShowDialog(string title, string message, Color? buttonTextColor = null, bool isSingleton = false);
        void ShowDialog(string title, string message, EventHandler okButtonClick, Color? buttonTextColor = null, bool isSingleton = false);

        void ShowErrorDialog(EventHandler okButton, string title, string message, Color? buttonTextColor = null, bool isSingleton = false);

        [Obsolete("Metoda byla nahrazena Controls.Dialogs.StandardDialogs.ShowSendErrorDialog. Po předělání všech assistantů bude odstraněna")]
        void ShowSendErrorDialog(System.EventHandler sendButton, System.EventHandler dontSendButton, string errorDesription);

        /// <summary>
        /// By default the entry starts with null text, uses a text keyboard and has outsideCancel
        /// on.
        /// </summary>
        Task<EntryDialogResult> DisplayDialogWithEntry(string title, string iOSPlaceholder, string message, string cancel, string ok, string defaultText = null, bool outsideCancel = true, KeyboardType keyboard = KeyboardType.Text, Color? buttonTextColor = null);
        Task<EntryDialogResult> DisplayOutsideClickNotCancelableDialogWithEntry(string title, string iOSPlaceholder, string message, string cancel, string ok, string defaultText = null, Color? buttonTextColor = null);
        Task<DialogResult> ShowDialog(string title, string message, string positiveButtonText,
                                                     string negativeButtonText, string cancelButtonText, 
                                                     Color? buttonTextColor = null, bool isSingleton = false);

        void ShowToast(string text, Length len = Length.Long);

        /// <summary>
        /// T is restricted to reference types, so the task's result can be null.
        /// </summary>
        Task<T> ShowActionSheet<T>(string title, string cancel, T[] actions, Color? buttonTextColor = null) where T : class;

        void ShareText(string textToShare);

		void SetDialogButtonsTextColor(Color color);

		bool IsDialogPresented { get; }

	}

    /// <summary>
    /// Unknown is the default value, used before any button has been reported.
    /// The other names say which button closed the dialog; the names callers use for the same
    /// button share its value.
    /// </summary>
    public enum DialogResult
    {
        Unknown,
        Accepted,
        Dismissed,
        Canceled,
        /// <summary>
        /// Aliases share Accepted's value, so equality cannot tell them apart and two of them in
        /// one switch collide at compile time.
        /// </summary>
        Positive = Accepted,
        OK = Accepted,
        Ok = Accepted,
        Yes = Accepted,
        Primary = Accepted,
        FirstButton = Accepted,
        Left = Accepted,
        /// <summary>
        /// Negative aliases Dismissed and Cancel aliases Canceled, so these two names give
        /// different results.
        /// </summary>
        Negative = Dismissed,
        Cancel = Canceled
    }

}
