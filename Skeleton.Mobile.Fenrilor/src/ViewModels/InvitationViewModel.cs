/*
 * Loads the invitation letter through InvitationManager and exposes it as a full HTML page for a
 * web view, with two flags that switch between the letter and a no-invitation label.
 * LoadDataInternal passes the raw letter to the HtmlText setter. The setter wraps it in a page
 * with shared and platform-specific CSS, records whether the raw letter was empty, then raises
 * property changes and HtmlTextChanged. The visibility flags read the emptiness recorded by that
 * setter, so they are only current once HtmlText has been set.
 */
using Skeleton.Mobile.Fenrilor.Backend;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// ViewModel a meghívó levél formjához
    /// </summary>
    class InvitationViewModel : CancellationViewModel
    {
        /// <summary>
        /// Üres HTML
        /// </summary>
        private bool htmlIsEmpty;

        /// <summary>
        /// Meghívó
        /// </summary>
        private Invitation model;

        /// <summary>
        /// Meghívó levél HTML string
        /// </summary>
        private string htmlText;

        /// <summary>
        /// HTML változás esemény
        /// </summary>
        public event EventHandler HtmlTextChanged;

        protected override async Task<bool> LoadDataInternal()
        {
            await base.LoadDataInternal();

            InvitationManager manager = new InvitationManager();
            // The assistant gets an empty message and shows no error dialog after a failure. It
            // does not start the page's busy state and is disposed when the block ends.
            using (new ManagerAssistant(this, manager, String.Empty, showDialogAfterError: false, startPageBackgroundWorking: false))
            {
                model = await manager.GetInvitation();
                // A missing invitation gives a null letter, which the setter still wraps and marks
                // as empty, so the no-invitation label is shown.
                HtmlText = model?.InvitationLetter;
            }

            this.SetBackgroundWorking(false);

            return HtmlText != null;
        }

        /// <summary>
        /// HtmlText változás esemény kiváltása
        /// </summary>
        protected void OnHtmlTextChanged()
        {
            HtmlTextChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// HTML text megjelenítése
        /// </summary>
        public bool HtmlVisible => !htmlIsEmpty;

        /// <summary>
        /// Nincs meghívó megjelenítése
        /// </summary>
        public bool InfoLabelVisible => htmlIsEmpty;

        /// <summary>
        /// Platform specifikus betűstílus
        /// </summary>
        private string Format
        {
            get
            {
                // Android and iOS each get their system font and size, and any other platform
                // falls back to Arial at 85%.
                switch (Xamarin.Forms.Device.RuntimePlatform)
                {
                    case Xamarin.Forms.Device.Android:
                        return "body {font-family:\"Droid Sans\";font-size: 85%;color: #6c6c6a;}";
                    case Xamarin.Forms.Device.iOS:
                        return "body {font: -apple-system-body;font-size: 90%;} html {-webkit-text-size-adjust: none;}";
                    default:
                        return "body {font-family:\"Arial\";font-size: 85%;}";
                }
            }
        }

        /// <summary>
        /// Meghívólevél HTML-je
        /// </summary>
        public string HtmlText
        {
            get
            {
                return htmlText;
            }
            set
            {
                // Emptiness is taken from the raw value before wrapping, because the wrapped page
                // is never empty.
                htmlIsEmpty = string.IsNullOrEmpty(value);
                htmlText = "<html><head><meta content='width=device-width, initial-scale=1.0, maximum-scale=1.0, user-scalable=0' name='viewport' />"
                    + "<style type=\"text/css\">"
                    + "* {margin: 0px;padding: 0px;background-color: #EDEEE9;} "
                    + "body {padding: 20px; overflow: visible; overflow-wrap: break-word; word-wrap: break-word; -webkit-hyphens: auto; -ms-hyphens: auto; -moz-hyphens: auto; hyphens: auto;} "
                    + Format + "</style></head><body>" + value + "</body></html>";
                base.OnPropertyChanged("HtmlText");
                base.OnPropertyChanged("HtmlVisible");
                base.OnPropertyChanged("InfoLabelVisible");
                // The event is raised after the property notifications, so listeners that rebuild
                // the web view see the new text and flags.
                OnHtmlTextChanged();
            }
        }
    }
}
