using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Skeleton.Mobile.Framework.Controls.Dialogs;
using Skeleton.Mobile.Framework.Controls.Localization;
using Skeleton.Mobile.Framework.Controls.Resources;
using Skeleton.Mobile.Framework.Data.Localization;
using Skeleton.Mobile.Framework.Data.Manager;
using Skeleton.Mobile.Framework.Data.Models;
using Skeleton.Mobile.Framework.Data.Models.Exceptions;
using Skeleton.Mobile.Framework.Data.WebRepositories.SkeletonWebService;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Tools.Text;

namespace Skeleton.Mobile.Framework.Controls.Assistant
{
    /// <summary>
    /// Zpracovává chybové události managera a zobrazuje k nim dialogy.
    /// </summary>
    public abstract class AbsManagerAssistant : IDisposable
    {
        #region Fields

        /// <summary>
        /// Výchozí hláška o chybném přihlášení.
        /// </summary>
        public static readonly string LoginFailedMessage = "Assistant_BadLoginErrorMessage".LocalizeDataResx();

        /// <summary>
        /// Výchozí nadpis o chybném přihlášení.
        /// </summary>
        public static readonly string LoginFailedTitle = "Assistant_BadLoginInfoTitle".LocalizeDataResx();

        /// <summary>
        /// <see cref="IManager"/>.
        /// </summary>
        private IManager manager;

        /// <summary>
        /// Kontrolují se změny ve vlastnostech
        /// </summary>
        private IBackgroundPage page;

        /// <summary>
        /// Před vytvořením Assistanta bylo pustěno background working na přidružené stránce.
        /// </summary>
        private bool backgroundWorkingStarted;

        /// <summary>
        /// Po zavření chybového dialogu se stránka zavře.
        /// </summary>   
        private bool finishAfterError;

        /// <summary>
        /// Only dialogs depend on these flags; the ErrorOccured event is raised whatever they hold.
        /// </summary>
        private bool showDialogAfterError;
        private bool showDialogAfterNetworkError;

        /// <summary>
        /// Hláška s chybě.
        /// </summary>
        private string unknownErrorMessage;

        /// <summary>
        /// Nadpis s networkovou chybou.
        /// </summary>
        private string networkErrorTitle;

        /// <summary>
        /// Hláška s networkovou chybou.
        /// </summary>
        private string networkErrorMessage;

        /// <summary>
        /// Hláška s chybou databáze.
        /// </summary>
        private string databaseErrorMessage;

        /// <summary>
        /// Nadpis okno s nedostupnou sítí.
        /// </summary>
        private string networkNotAvailableTitle;

        /// <summary>
        /// Zpráva okna s nedostupnou sítí.
        /// </summary>
        private string networkNotAvailableMessage;

        /// <summary>
        /// Nadpis okna s nepřihlášeným uživatelem.
        /// </summary>
        private string authenticationErrorTitle;

        /// <summary>
        /// Zpráva okna s nepřihlášeným uživatelem.
        /// </summary>
        private string authenticationErrorMessage;

        /// <summary>
        /// Nadpis okna s validační chybou.
        /// </summary>
        private string validationErrorTitle;

        /// <summary>
        /// <see cref="Manager"/>.
        /// </summary>
        protected IManager Manager
        {
            get { return this.manager; }
        }

        #endregion

        #region events

        /// <summary>
        /// Raised after an error dialog is dismissed via the not-send button, after the page
        /// listener has been told.
        /// </summary>
        public event EventHandler ErrorMessageClosed;


        /// <summary>
        /// Vyvolán po zavření chybového dialogu.
        /// </summary>
        private void OnErrorMessageClosed()
        {
            // The page is told first, so it can react before outside subscribers do.
            if (page is IErrorDialogListener pageListener)
            {
                pageListener.OnErrorDialogClosed();
            }

            this.ErrorMessageClosed?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region events

        /// <summary>
        /// Carries the same text the dialog would show, and fires even when no dialog was shown.
        /// </summary>
        public event EventHandler<string> ErrorOccured;


        /// <summary>
        /// Vyvolán při výskytu chyby.
        /// </summary>
        private void OnErrorOccured(string message)
        {
            this.ErrorOccured?.Invoke(this, message);
        }

        #endregion

        #region constructors

        /// <summary>
        /// Texts are set before events are registered, so a handler running right away never shows
        /// null titles or messages.
        /// </summary>
        public AbsManagerAssistant(IBackgroundPage page, IManager manager = null, string loadingText = "", bool startPageBackgroundWorking = true,
            bool finishAfterError = false, bool showDialogAfterError = true, bool showDialogAfterNetworkError = true)
        {
            this.manager = manager;
            this.finishAfterError = finishAfterError;
            this.showDialogAfterError = showDialogAfterError;
            this.showDialogAfterNetworkError = showDialogAfterNetworkError;

            this.page = page;
            this.SetDefaultTexts();

            this.RegisterEvents();
            // Remembered so Dispose turns off only the busy indicator this instance turned on.
            this.backgroundWorkingStarted = startPageBackgroundWorking;

            // A null page is allowed; then only the flag is kept and nothing is switched.
            if (startPageBackgroundWorking == true)
            {
                this.page?.SetBackgroundWorking(true, loadingText);
            }
        }



        /// <summary>
        /// Nastaví defaultní texty pro titulek a hlášky
        /// </summary>
        protected virtual void SetDefaultTexts()
        {
            // Virtual so a subclass can replace any text; the properties stay writable after
            // construction as well.
            this.AuthenticationErrorMessage = "Assistant_AuthenticationErrorMessage".LocalizeDataResx();
            this.AuthenticationErrorTitle = "Assistant_AuthenticationErrorTitle".LocalizeDataResx();

            //Default message

            this.BluetoothErrorMessage = "Assistant_BluetoothErrorMessage".LocalizeDataResx();
            this.BluetoothErrorTitle = "Assistant_BluetoothErrorTitle".LocalizeDataResx();

            this.DatabaseErrorMessage = "Assistant_DatabaseErrorMessage".LocalizeDataResx();

            // The network error title reuses the not-available title key, so both network dialogs
            // share one heading.
            this.NetworkErrorTitle = "Assistant_NetworkNotAvailableTitle".LocalizeDataResx();
            this.NetworkErrorMessage = "Assistant_NetworkErrorMessage".LocalizeDataResx();

            this.NetworkNotAvailableMessage = "Assistant_NetworkNotAvailableMessage".LocalizeDataResx();
            this.NetworkNotAvailableTitle = "Assistant_NetworkNotAvailableTitle".LocalizeDataResx();

            this.UnknownErrorMessage = "Assistant_UnknownErrorMessage".LocalizeDataResx();
            this.ValidationErrorTitle = "Assistant_ValidationErrorTitle".LocalizeDataResx();

            this.ServerErrorMessage = "Assistant_ServerErrorMessage".LocalizeDataResx();

            // Default messages
            this.ServerUnavailableTitle = "Assistant_ServerUnavailableMessage".LocalizeDataResx();
            this.InternalServerErrorMessage = "Assistant_InternalServerErrorMessage".LocalizeDataResx();
            this.InternalServerErrorTitle = "Assistant_InternalServerErrorTitle".LocalizeDataResx();
        }

        /// <summary>
        /// Vytvoří assistanta
        /// </summary>
        public abstract IManagerAssistantFactory CreateFactoryInstance();

        /// <summary>
        /// Odešle report o chybě.
        /// </summary>
        /// <param name="ex">Výjimka chyby.</param>
        protected abstract void SendReport(Exception ex);

        /// <summary>
        /// Zpracuje odhlášení uživatele.
        /// </summary>
        /// <param name="e">Výjimka s detaily odhlášení.</param>
        protected abstract void HandleLoggedOut(UserLoggedOutException e);

        #endregion

        #region public methods

        /// <summary>
        /// Uvolní assistenta
        /// </summary>
        public virtual void Dispose()
        {
            // Unsubscribing first keeps a late manager event from opening a dialog for a page
            // being torn down.
            this.UnregisterEvents();

            // Switches the indicator off only if the constructor switched it on, so a page's own
            // indicator is left alone.
            if (this.backgroundWorkingStarted == true)
            {
                this.page?.SetBackgroundWorking(false, "");
            }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Přihlásí se k relevantním událostem.
        /// </summary>
        protected virtual void RegisterEvents()
        {
            // With no manager nothing is hooked; SetManager can attach one later.
            if (this.manager != null)
            {
                this.manager.AuthenticationError += Manager_AuthenticationError;
                this.manager.BluetoothCommunicationFailed += Manager_BluetoothCommunicationFailed;
                this.manager.DatabaseError += Manager_DatabaseError;
                this.manager.NetworkError += Manager_NetworkError;
                this.manager.NetworkNotAvailable += Manager_NetworkNotAvailable;
                this.manager.UnknowError += Manager_UnknowError;
                this.manager.ValidationFailed += Manager_ValidationFailed;
                this.manager.ServerError += Manager_ServerError;
                this.manager.ServerUnavailableError += Manager_ServerUnavailableError;
                this.manager.InternalServerError += Manager_InternalServerError;
                this.manager.ValidationError += Manager_ValidationError;
                this.manager.WarningError += Manager_WarningError;
                this.manager.UserLoggedOutError += Manager_UserLoggedOutError;
            }
        }

        /// <summary>
        /// Odhlásí se od všech relevantních událostí.
        /// </summary>
        protected virtual void UnregisterEvents()
        {
            // Must remove exactly the handlers RegisterEvents added; a subclass overriding one
            // should override both.
            if (this.manager != null)
            {
                this.manager.AuthenticationError -= Manager_AuthenticationError;
                this.manager.BluetoothCommunicationFailed -= Manager_BluetoothCommunicationFailed;
                this.manager.DatabaseError -= Manager_DatabaseError;
                this.manager.NetworkError -= Manager_NetworkError;
                this.manager.NetworkNotAvailable -= Manager_NetworkNotAvailable;
                this.manager.UnknowError -= Manager_UnknowError;
                this.manager.ValidationFailed -= Manager_ValidationFailed;
                this.manager.ServerError -= Manager_ServerError;
                this.manager.ServerUnavailableError -= Manager_ServerUnavailableError;
                this.manager.InternalServerError -= Manager_InternalServerError;
                this.manager.ValidationError -= Manager_ValidationError;
                this.manager.WarningError -= Manager_WarningError;
                this.manager.UserLoggedOutError -= Manager_UserLoggedOutError;
            }
        }

        #endregion

        #region properties

        /// <summary>
        /// Hláška s chybou networku.
        /// </summary>
        public string NetworkErrorTitle
        {
            get
            {
                return this.networkErrorTitle;
            }
            set
            {
                this.networkErrorTitle = value;
            }
        }

        /// <summary>
        /// Hláška s chybě.
        /// </summary>
        public string UnknownErrorMessage
        {
            get { return this.unknownErrorMessage; }
            set { this.unknownErrorMessage = value; }
        }

        /// <summary>
        /// Hláška s networkovou chybou.
        /// </summary>
        public string NetworkErrorMessage
        {
            get { return this.networkErrorMessage; }
            set { this.networkErrorMessage = value; }
        }

        /// <summary>
        /// Hláška s chybou databáze.
        /// </summary>
        public string DatabaseErrorMessage
        {
            get { return this.databaseErrorMessage; }
            set { this.databaseErrorMessage = value; }
        }

        /// <summary>
        /// Nadpis okno s nedostupnou sítí.
        /// </summary>
        public string NetworkNotAvailableTitle
        {
            get { return this.networkNotAvailableTitle; }
            set { this.networkNotAvailableTitle = value; }
        }

        /// <summary>
        /// Zpráva okna s nedostupnou sítí.
        /// </summary>
        public string NetworkNotAvailableMessage
        {
            get { return this.networkNotAvailableMessage; }
            set { this.networkNotAvailableMessage = value; }
        }

        /// <summary>
        /// Nadpis okna s nepřihlášeným uživatelem.
        /// </summary>
        public string AuthenticationErrorTitle
        {
            get { return this.authenticationErrorTitle; }
            set { this.authenticationErrorTitle = value; }
        }

        /// <summary>
        /// Zpráva okna s nepřihlášeným uživatelem.
        /// </summary>
        public string AuthenticationErrorMessage
        {
            get { return this.authenticationErrorMessage; }
            set { this.authenticationErrorMessage = value; }
        }

        /// <summary>
        /// Nadpis okna s validační chybou.
        /// </summary>
        public string ValidationErrorTitle
        {
            get { return this.validationErrorTitle; }
            set { this.validationErrorTitle = value; }
        }


        /// <summary>
        /// Nadpis okna s bluetooth chybou.
        /// </summary>
        public string BluetoothErrorTitle { get; set; }

        /// <summary>
        /// Zpráva okna s bluetooth chybou.
        /// </summary>
        public string BluetoothErrorMessage { get; set; }

        public string ServerErrorMessage { get; set; }

        public string ServerUnavailableTitle { get; set; }

        public string InternalServerErrorTitle { get; set; }

        public string InternalServerErrorMessage { get; set; }

        #endregion

        #region methods

        /// <summary>
        /// Vytvoří text validační hlášky.
        /// </summary>
        /// <param name="e"><see cref="ValidationException"/>, validační vyjímka.</param>
        /// <returns>Text validační hlášky.</returns>
        protected virtual string CreateValidationMessage(Exception e)
        {
            // Default uses only the exception message; a subclass may build a richer text.
            return e.Message;
        }

        /// <summary>
        /// Způsobí různé reakce pokud je vyjímka zpracovatelná.
        /// </summary>
        /// <param name="response">String.</param>
        /// <param name="title">String.</param>
        /// <param name="message">String.</param>
        protected virtual void ParseServiceUnavailable(string response, out string title, out string message)
        {
            // Singleline lets the body group span lines; IgnoreCase also matches uppercase tags.
            RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

            Regex rx = new Regex("<body>(?<theBody>.*)</body>", options);
            Match match = rx.Match(response);

            // Without a body element the whole response is stripped and split as it is.
            if (match.Success)
            {
                response = match.Groups["theBody"].Value;
            }

            response = response.StripHtml();

            string[] lines = response.Split('\n');
            List<string> nonEmptyLines = new List<string>(lines.Length);

            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();

                // Blank and whitespace-only lines are dropped so the first real line can serve as
                // the title.
                if (!string.IsNullOrWhiteSpace(line))
                {
                    nonEmptyLines.Add(line);
                }
            }

            int nextIndex = 0;

            // A title is taken only when there are at least two lines, so one line stays the
            // message. Example: "503", "Down", "Retry later" gives title "503" and message
            // "Down\r\nRetry later".
            if (nonEmptyLines.Count > 1)
            {
                title = nonEmptyLines[nextIndex++];
            }
            else
            {
                title = this.ServerUnavailableTitle;
            }

            // With no lines left this gives an empty message and the default title.
            message = string.Join("\r\n", nonEmptyLines.ToArray(), nextIndex, nonEmptyLines.Count - nextIndex);
        }

        /// <summary>
        /// Mapuje validace do lokalizované podoby
        /// </summary>
        /// <param name="e">Validační vyjímka</param>
        /// <returns>Vrací lokalizované</returns>
        protected virtual List<string> LocalizeValidationException(ValidationException e)
        {
            List<string> localizeValidationMessages = new List<string>();

            foreach (ValidateMessage validated in e.Validations)
            {
                // Three outcomes: a translation when the key resolves, the key itself when there
                // is no display name, otherwise the display name.
                if (!string.IsNullOrEmpty(validated.ResourceName))
                {
                    string localizedValue = this.LocalizeValidation(validated.ResourceName);

                    // The default LocalizeValidation returns the key unchanged, so without an
                    // override the display name is used whenever it exists.
                    if (localizedValue != validated.ResourceName)
                    {
                        localizeValidationMessages.Add(localizedValue);
                    }
                    else if (string.IsNullOrEmpty(validated.DisplayName))
                    {
                        localizeValidationMessages.Add(localizedValue);
                    }
                    else
                    {
                        localizeValidationMessages.Add(validated.DisplayName);
                    }
                }
                else
                {
                    // Without a resource name the display name is added even if it is null or
                    // empty.
                    localizeValidationMessages.Add(validated.DisplayName);
                }
            }

            return localizeValidationMessages;
        }

        /// <summary>
        /// Metoda lokalizuje validační chybu
        /// </summary>
        /// <param name="resourceKey">Klic pro aktuální kulturu. Ve výchozím stavu se jedná o anglickou kulturu v případě že se nenajde resourceKey v češtině</param>
        /// <returns>Vrací lokalizovanou hlášku</returns>
        protected virtual string LocalizeValidation(string resourceKey)
        {
            // Identity by default; returning the key signals no translation to
            // LocalizeValidationException.
            return resourceKey;
        }

        /// <summary>
        /// Metoda lokalizuje warning title
        /// </summary>
        /// <param name="resourceKey">Klic pro aktuální kulturu. Ve výchozím stavu se jedná o anglickou kulturu v případě že se nenajde resourceKey v češtině</param>
        /// <returns>Vrací lokalizovanou hlášku</returns>
        protected virtual string LocalizeWarningTitle(string resourceKey)
        {
            return resourceKey;
        }

        /// <summary>
        /// Metoda lokalizuje warning zprávu
        /// </summary>
        /// <param name="resourceKey">Klic pro aktuální kulturu. Ve výchozím stavu se jedná o anglickou kulturu v případě že se nenajde resourceKey v češtině</param>
        /// <returns>Vrací lokalizovanou hlášku</returns>
        protected virtual string LocalizeWarningMessage(string resourceKey)
        {
            return resourceKey;
        }

        #endregion

        #region public methods

        /// <summary>
        /// Změní managera.
        /// </summary>
        /// <param name="manager"><see cref="IManager"/>.</param>
        public void SetManager(IManager manager)
        {
            // Handlers come off the old manager before the switch, so it no longer reaches this
            // assistant.
            this.UnregisterEvents();

            this.manager = manager;

            this.RegisterEvents();
        }

        /// <summary>
        /// Vyvolá, že je detekována síťová chyba.
        /// </summary>
        public void ShowNetworkError()
        {
            // Null sender and args are fine; the handler reads neither.
            this.Manager_NetworkNotAvailable(null, null);
        }

        public void ShowUnknownError(Exception ex)
        {
            this.Manager_UnknowError(ex);
        }

        /// <summary>
        /// Akce po vypnutí dialogu.
        /// </summary>
        /// <param name="sender">Button.</param>
        /// <param name="e">Argumenty.</param>
        private void NotSendError(object sender, EventArgs e)
        {
            // Runs after any dismissal through the not-send button, including plain error dialogs
            // that have only that handler.
            if (this.finishAfterError == true)
            {
                this.ClosePageAfterErrorDialog();
            }

            this.OnErrorMessageClosed();
        }

        protected virtual void ClosePageAfterErrorDialog()
        {
            this.page?.ClosePage();
        }

        /// <summary>
        /// Sloučí defaultní hlášku s výjímkou.
        /// </summary>
        /// <param name="ex"><see cref="Exception"/>, výjimka.</param>
        /// <param name="startMessage">Výchozí hláška.</param>
        /// <returns>Výsledná hláška.</returns>
        private string GetErrorMessage(Exception ex, string startMessage)
        {
            // An empty exception message leaves the default text without empty parentheses.
            if (string.IsNullOrEmpty(ex.Message) == true)
            {
                return startMessage;
            }

            // Example: "Data not saved" and "disk full" give "Data not saved (disk full)".
            return startMessage + " (" + ex.Message + ")";
        }

        /// <summary>
        /// Vypne všechny progresy na obrazovce
        /// </summary>
        private void ResetAllProgressReports()
        {
            this.page?.ResetAllProgressReport();
        }

        #endregion

        #region manager events handlers

        /// <summary>
        /// Manager hlásí validační chybu.
        /// </summary>
        /// <param name="sender">GroupManager nebo ItemManager.</param>
        /// <param name="e">Validační chyba.</param>
        private void Manager_ValidationFailed(object sender, Exception e)
        {
            // Progress is reset before the dialog so no spinner stays under it, even when no
            // dialog is shown.
            this.ResetAllProgressReports();

            if (showDialogAfterError == true)
            {
                // A null page counts as active; an inactive page gets no dialog but the event
                // still fires.
                if (page == null || page.IsActive == true)
                {
                    Device.Device.Instance.Dialogs.ShowErrorDialog(this.NotSendError, this.ValidationErrorTitle, this.CreateValidationMessage(e), null, true);
                }
            }

            // The message is built a second time; an override of CreateValidationMessage should
            // not rely on being called once.
            this.OnErrorOccured(this.CreateValidationMessage(e));
        }

        /// <summary>
        /// Manager hlásí chybu autentizace.
        /// </summary>
        /// <param name="ex">Výjimka chyby autentizace.</param>
        private void Manager_AuthenticationError(Exception ex)
        {
            this.ResetAllProgressReports();

            if (showDialogAfterError == true)
            {
                if (page == null || page.IsActive == true)
                {
                    Device.Device.Instance.Dialogs.ShowErrorDialog(this.NotSendError, this.AuthenticationErrorTitle, this.AuthenticationErrorMessage, null, true);
                }
            }

            this.OnErrorOccured(this.AuthenticationErrorMessage);
        }

        /// <summary>
        /// Manager hlásí nedostupnou síť.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Argumenty.</param>
        private void Manager_NetworkNotAvailable(object sender, EventArgs e)
        {
            this.ResetAllProgressReports();

            // Network dialogs need both flags, so network errors can be muted while other errors
            // still show.
            if (showDialogAfterError == true && this.showDialogAfterNetworkError == true)
            {
                if (page == null || page.IsActive == true)
                {
                    Device.Device.Instance.Dialogs.ShowErrorDialog(this.NotSendError, this.NetworkNotAvailableTitle, this.NetworkNotAvailableMessage, null, true);
                }
            }

            this.OnErrorOccured(this.NetworkNotAvailableMessage);
        }

        /// <summary>
        /// Manager hlásí blutooth chybu.
        /// </summary>
        /// <param name="sender">GroupManager nebo ItemManager.</param>
        /// <param name="e">Argument s podrobnostmi o chybě.</param>
        protected virtual void Manager_BluetoothCommunicationFailed(object sender, BluetoothException e)
        {
            this.ResetAllProgressReports();

            if (showDialogAfterError == true)
            {
                if (page == null || page.IsActive == true)
                {
                    Device.Device.Instance.Dialogs.ShowErrorDialog(this.NotSendError, this.BluetoothErrorTitle, this.BluetoothErrorMessage, null, true);
                }
            }

            this.OnErrorOccured(this.BluetoothErrorMessage);
        }

        /// <summary>
        /// Vyvolá okno s nahlášením neznámé chyby.
        /// </summary>
        /// <param name="ex">Výjimka chyby.</param>
        private void Manager_UnknowError(Exception ex)
        {
            this.ResetAllProgressReports();

            if (showDialogAfterError == true)
            {
                if (page == null || page.IsActive == true)
                {
                    // Offers to send a report; sending only calls SendReport, and the not-send
                    // path alone closes the page or raises ErrorMessageClosed.
                    Dialogs.StandardDialogs.ShowSendErrorDialog((object sender, EventArgs e) =>
                    {
                        this.SendReport(ex);
                    }, this.NotSendError, this.GetErrorMessage(ex, this.UnknownErrorMessage), true);
                }
            }

            this.OnErrorOccured(GetErrorMessage(ex, this.UnknownErrorMessage));
        }

        /// <summary>
        /// Vyvolá okno s nahlášením síťové chyby.
        /// </summary>
        /// <param name="ex">Výjimka síťové chyby.</param>
        private void Manager_NetworkError(Exception ex)
        {
            this.ResetAllProgressReports();

            if (showDialogAfterError == true && this.showDialogAfterNetworkError == true)
            {
                if (page == null || page.IsActive == true)
                {
                    Dialogs.StandardDialogs.ShowSendErrorDialog((object sender, EventArgs e) =>
                    {
                        this.SendReport(ex);
                    }, this.NotSendError, this.GetErrorMessage(ex, this.NetworkErrorMessage), true);
                }
            }

            this.OnErrorOccured(GetErrorMessage(ex, this.NetworkErrorMessage));
        }

        /// <summary>
        /// Vyvolá okno s nahlášením databázové chyby.
        /// </summary>
        /// <param name="ex">Výjimka databázové chyby.</param>
        private void Manager_DatabaseError(Exception ex)
        {
            this.ResetAllProgressReports();

            if (showDialogAfterError == true)
            {
                if (page == null || page.IsActive == true)
                {
                    Dialogs.StandardDialogs.ShowSendErrorDialog((object sender, EventArgs e) =>
                    {
                        this.SendReport(ex);
                    }, this.NotSendError, this.GetErrorMessage(ex, this.DatabaseErrorMessage), true);
                }
            }

            this.OnErrorOccured(this.GetErrorMessage(ex, this.DatabaseErrorMessage));
        }


        /// <summary>
        /// Vyvolá okno s nahlášením chyby serveru.
        /// </summary>
        private void Manager_ServerError(object sender, Tools.Nullable.BadContentFormatException ex)
        {
            this.ResetAllProgressReports();

            if (showDialogAfterError == true)
            {
                if (page == null || page.IsActive == true)
                {
                    Dialogs.StandardDialogs.ShowSendErrorDialog((object s, EventArgs e) =>
                    {
                        this.SendReport(ex);
                    }, this.NotSendError, this.ServerErrorMessage + " : " + ex.Content, true);
                }
            }

            this.OnErrorOccured(this.ServerErrorMessage + " : " + ex.Content);
        }

        /// <summary>
        /// Jsme online ale sluzba neni dostupna.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Arguments.</param>
        private void Manager_ServerUnavailableError(object sender, ServiceUnavailableException e)
        {
            this.ResetAllProgressReports();

            // Parsed before the flag check, because the event needs the message even when no
            // dialog is shown.
            ParseServiceUnavailable(e.Message, out string title, out string message);

            if (showDialogAfterError == true)
            {
                if (page == null || page.IsActive == true)
                {
                    // An empty title falls back to the default one, as ParseServiceUnavailable can
                    // yield an empty line-based title.
                    Device.Device.Instance.Dialogs.ShowErrorDialog(this.NotSendError, string.IsNullOrEmpty(title) ? this.ServerUnavailableTitle : title, message, null, true);
                }
            }

            this.OnErrorOccured(message);
        }

        /// <summary>
        /// Interní chyb serveru.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Arguments.</param>
        private void Manager_InternalServerError(object sender, InternalServerErrorException e)
        {
            this.ResetAllProgressReports();

            if (showDialogAfterError == true)
            {
                if (this.page == null || this.page.IsActive == true)
                {
                    Device.Device.Instance.Dialogs.ShowErrorDialog(this.NotSendError, this.InternalServerErrorTitle, this.InternalServerErrorMessage, null, true);
                }
            }

            this.OnErrorOccured(this.InternalServerErrorMessage);
        }

        /// <summary>
        /// Validační chyba.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Arguments.</param>
        protected virtual void Manager_ValidationError(object sender, ValidationException e)
        {
            // Progress reports are not reset here, unlike in the other handlers.
            List<string> localizeValidationMessages = this.LocalizeValidationException(e);

            if (showDialogAfterError == true)
            {
                if (this.page == null || this.page.IsActive == true)
                {
                    // Several validation messages are joined one per line; an empty list gives an
                    // empty message.
                    Device.Device.Instance.Dialogs.ShowErrorDialog(this.NotSendError, this.ValidationErrorTitle, string.Join("\n", localizeValidationMessages), null, true);
                }
            }

            this.OnErrorOccured(string.Join("\n", localizeValidationMessages));
        }

        /// <summary>
        /// Něco má informovat o konzistenci obsahu.
        /// </summary>
        /// <param name="sender">Object.</param>
        /// <param name="e">Arguments.</param>
        private void Manager_WarningError(object sender, WarningException e)
        {
            string message = null;

            // A resource key beats plain text for both message and title; each is chosen on its
            // own.
            if (string.IsNullOrEmpty(e.Warning.DisplayNameResource) == false)
            {
                message = this.LocalizeWarningMessage(e.Warning.DisplayNameResource);
            }
            else
            {
                message = e.Warning.DisplayName;
            }

            string title = null;

            if (string.IsNullOrEmpty(e.Warning.TitleResource) == false)
            {
                title = this.LocalizeWarningTitle(e.Warning.TitleResource);
            }
            else
            {
                title = e.Warning.Title;
            }

            if (showDialogAfterError == true)
            {
                if (this.page == null || this.page.IsActive == true)
                {
                    Device.Device.Instance.Dialogs.ShowErrorDialog(this.NotSendError, title, message, null, true);
                }
            }

            this.OnErrorOccured(message);
        }


        /// <summary>
        /// Handler pro odhlášení uživatele.
        /// </summary>
        /// <param name="sender">Odesílatel nebo null.</param>
        /// <param name="e">Výjimka s detaily odhlášení</param>
        private void Manager_UserLoggedOutError(object sender, UserLoggedOutException e)
        {
            // No dialog and no ErrorOccured here; the subclass's HandleLoggedOut decides
            // everything.
            this.HandleLoggedOut(e);
        }

        #endregion
    }
}
