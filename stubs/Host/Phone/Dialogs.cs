// Stands in for the Android dialogs (AlertDialog, Toast, share chooser): each dialog stays open as a
// PendingDialog until the person at the host answers it; toasts and shared text are printed.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Fenrilor.Host.Phone
{
    /// <summary>
    /// Keeps each dialog as a PendingDialog in a list instead of drawing it, and runs its callback
    /// only when Answer closes the top one. Buttons are numbered in the order they are passed, so 0
    /// is the positive or OK button, 1 the negative one, and -1 works as a cancel.
    /// </summary>
    public class Dialogs : IDialogs
    {
        private readonly List<PendingDialog> open = new List<PendingDialog>();
        private PendingDialog last;

        /// <summary>
        /// The open dialogs, the top one last.
        /// </summary>
        public IReadOnlyList<PendingDialog> Open
        {
            get
            {
                lock (open)
                {
                    return open.ToArray();
                }
            }
        }

        public bool IsDialogPresented => Open.Count > 0;

        /// <summary>
        /// Closes the top dialog with the button at that index, or with -1 as back does.
        /// </summary>
        public void Answer(int button)
        {
            PendingDialog dialog;
            lock (open)
            {
                dialog = open[open.Count - 1];
                open.Remove(dialog);
            }
            dialog.Answered(button);
        }

        /// <summary>
        /// Empty button texts give no button. isSingleton cancels the last dialog shown if it is still open,
        /// as a back press would.
        /// </summary>
        public PendingDialog Show(string title, string message, bool isSingleton, Action<int> answered, params string[] buttons)
        {
            var dialog = new PendingDialog(title, message, buttons.Where(b => !string.IsNullOrEmpty(b)).ToArray(), answered);
            PendingDialog replaced = null;
            lock (open)
            {
                if (isSingleton && last != null && open.Remove(last))
                {
                    replaced = last;
                }
                open.Add(dialog);
                last = dialog;
            }
            replaced?.Answered(-1);
            return dialog;
        }

        public void ShowDialog(string title, string message, string positiveButtonText, string negativeButtonText, EventHandler positiveButton, EventHandler negativeButton, Color? buttonTextColor = null, bool isSingleton = false)
        {
            Show(title, message, isSingleton, b => (b == 0 ? positiveButton : b == 1 ? negativeButton : null)?.Invoke(this, EventArgs.Empty), positiveButtonText, negativeButtonText);
        }

        public Task<DialogResult> ShowDialog(string title, string message, string positiveButtonText, string negativeButtonText, Color? buttonTextColor = null, bool isSingleton = false)
        {
            var result = new TaskCompletionSource<DialogResult>();
            Show(title, message, isSingleton, b => result.SetResult(b == 0 ? DialogResult.Positive : b == 1 ? DialogResult.Negative : DialogResult.Cancel), positiveButtonText, negativeButtonText);
            return result.Task;
        }

        public void ShowDialog(string title, string message, Color? buttonTextColor = null, bool isSingleton = false)
        {
            ShowDialog(title, message, "OK", string.Empty, null, null, buttonTextColor, isSingleton);
        }

        public void ShowDialog(string title, string message, EventHandler okButtonClick, Color? buttonTextColor = null, bool isSingleton = false)
        {
            ShowDialog(title, message, "OK", string.Empty, okButtonClick, null, buttonTextColor, isSingleton);
        }

        public void ShowErrorDialog(EventHandler okButton, string title, string message, Color? buttonTextColor = null, bool isSingleton = false)
        {
            ShowDialog(title, message, "OK", string.Empty, okButton, null, buttonTextColor, isSingleton);
        }

        public void ShowSendErrorDialog(EventHandler sendButton, EventHandler dontSendButton, string errorDesription)
        {
            ShowDialog("Error", errorDesription, "Send", "Don't send", sendButton, dontSendButton, null, true);
        }

        /// <summary>
        /// The entry starts with defaultText; the screen may change PendingDialog.Entry before answering.
        /// </summary>
        public Task<EntryDialogResult> DisplayDialogWithEntry(string title, string iOSPlaceholder, string message, string cancel, string ok, string defaultText = null, bool outsideCancel = true, KeyboardType keyboard = KeyboardType.Text, Color? buttonTextColor = null)
        {
            var result = new TaskCompletionSource<EntryDialogResult>();
            PendingDialog dialog = null;
            dialog = Show(title, message, false, b => result.SetResult(b == 0 ? new EntryDialogResult { InputText = dialog.Entry, Confirmed = true } : new EntryDialogResult { InputText = string.Empty, Confirmed = false }), ok, cancel);
            dialog.Entry = defaultText ?? string.Empty;
            return result.Task;
        }

        public Task<EntryDialogResult> DisplayOutsideClickNotCancelableDialogWithEntry(string title, string iOSPlaceholder, string message, string cancel, string ok, string defaultText = null, Color? buttonTextColor = null)
        {
            return DisplayDialogWithEntry(title, iOSPlaceholder, message, cancel, ok, defaultText, false, buttonTextColor: buttonTextColor);
        }

        /// <summary>
        /// As on Android, the cancel text is taken but only two buttons are shown.
        /// </summary>
        public Task<DialogResult> ShowDialog(string title, string message, string positiveButtonText, string negativeButtonText, string cancelButtonText, Color? buttonTextColor = null, bool isSingleton = false)
        {
            return ShowDialog(title, message, positiveButtonText, negativeButtonText, buttonTextColor, isSingleton);
        }

        public void ShowToast(string text, Length len = Length.Long)
        {
            Console.WriteLine("Toast: " + text);
        }

        public Task<T> ShowActionSheet<T>(string title, string cancel, T[] actions, Color? buttonTextColor = null) where T : class
        {
            var result = new TaskCompletionSource<T>();
            Show(title, null, false, b => result.SetResult(b >= 0 && b < actions.Length ? actions[b] : null), actions.Select(a => a.ToString()).Append(cancel).ToArray());
            return result.Task;
        }

        public void ShareText(string textToShare)
        {
            Console.WriteLine("Share: " + textToShare);
        }

        /// <summary>
        /// The body is empty here, and every buttonTextColor argument is ignored as well, so these
        /// dialogs carry no colour.
        /// </summary>
        public void SetDialogButtonsTextColor(Color color)
        {
        }
    }

    /// <summary>
    /// An open dialog as the screen shows it.
    /// </summary>
    public class PendingDialog
    {
        private readonly Action<int> answered;

        public PendingDialog(string title, string message, IReadOnlyList<string> buttons, Action<int> answered)
        {
            Title = title;
            Message = message;
            Buttons = buttons;
            this.answered = answered;
        }

        public string Title { get; }

        public string Message { get; }

        public IReadOnlyList<string> Buttons { get; }

        /// <summary>
        /// The text in an entry dialog's field; null for a dialog without one.
        /// </summary>
        public string Entry { get; set; }

        internal void Answered(int button) => answered(button);

        public override string ToString()
        {
            string entry = Entry == null ? string.Empty : $"\n  [{Entry}]";
            return $"Dialog: {Title}\n  {Message}{entry}\n  " + string.Join("  ", Buttons.Select((b, i) => $"{i + 1}) {b}"));
        }
    }
}
