/*
 * Turns exceptions caught by managers into typed events. HandleException logs each exception and
 * then, unless told only to log, picks the first matching kind in a fixed order and raises that
 * single event. ConnectToManager subscribes private forwarders to another IManager's events, so a
 * composite manager re-raises its inner managers' errors as its own. DisconnectFromManager removes
 * the same forwarders. C# events can only be raised by their declaring class, so every event here
 * is raised only by HandleException or by a forwarder.
 */
using System;
using System.Security;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Data.Models.Exceptions;
using Skeleton.Mobile.Framework.Device.Network;
using Skeleton.Mobile.Framework.Error.Log;
using Skeleton.Mobile.Framework.Tools.Nullable;

namespace Skeleton.Mobile.Framework.Data.Manager
{
    /// <summary>
    /// Base of the managers: an exception caught by a manager is logged and told to the
    /// subscribers (e.g. a manager assistant) through the event of its kind.
    /// </summary>
    public abstract class AbsManager : IManager
    {
        #region Events

        /// <summary>
        /// ExceptionHandler events carry only the exception and no sender, while the EventHandler
        /// events pass the manager as sender.
        /// </summary>
        public event ExceptionHandler AuthenticationError;

        public event EventHandler NetworkNotAvailable;

        public event ExceptionHandler NetworkError;

        public event ExceptionHandler DatabaseError;

        public event ExceptionHandler UnknowError;

        /// <summary>
        /// No branch of HandleException raises this; it fires only when a connected manager raises
        /// its own ValidationFailed.
        /// </summary>
        public event EventHandler<Exception> ValidationFailed;

        public event EventHandler<BluetoothException> BluetoothCommunicationFailed;

        public event EventHandler<BadContentFormatException> ServerError;

        public event EventHandler<ServiceUnavailableException> ServerUnavailableError;

        public event EventHandler<InternalServerErrorException> InternalServerError;

        public event EventHandler<ValidationException> ValidationError;

        public event EventHandler<WarningException> WarningError;

        public event EventHandler<UserLoggedOutException> UserLoggedOutError;

        #endregion

        /// <summary>
        /// Logs the exception and, when showErrors, raises the event of its kind.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <param name="showErrors">False only logs it.</param>
        protected async Task HandleException(Exception ex, bool showErrors = true)
        {
            // Logging comes before the showErrors check, so every handled exception is recorded
            // even when no event follows.
            await ErrorLog.Instance.AddExceptionRecord(true, ex);

            // With showErrors false, subscribers hear nothing and the exception exists only in the
            // log.
            if (!showErrors)
            {
                return;
            }

            // Only the first matching test raises an event, so an exception that would satisfy two
            // tests goes to the earlier one; moving a branch changes which subscribers hear of it.
            if (ex is UserLoggedOutException loggedOut)
            {
                this.UserLoggedOutError?.Invoke(this, loggedOut);
            }
            else if (ex is WarningException warning)
            {
                this.WarningError?.Invoke(this, warning);
            }
            else if (ex is ValidationException validation)
            {
                this.ValidationError?.Invoke(this, validation);
            }
            else if (ex is ServiceUnavailableException unavailable)
            {
                this.ServerUnavailableError?.Invoke(this, unavailable);
            }
            else if (ex is InternalServerErrorException internalError)
            {
                this.InternalServerError?.Invoke(this, internalError);
            }
            else if (ex is BadContentFormatException badContent)
            {
                this.ServerError?.Invoke(this, badContent);
            }
            else if (ex is BluetoothException bluetooth)
            {
                this.BluetoothCommunicationFailed?.Invoke(this, bluetooth);
            }
            else if (ex is VerificationException)
            {
                // Authentication errors are raised through ExceptionHandler with the exception
                // alone, unlike the typed sender-based events above.
                this.AuthenticationError?.Invoke(ex);
            }
            else if (this.CheckDatabaseException(ex))
            {
                // Reached only when a subclass overrides CheckDatabaseException, since the base
                // version returns false for every exception.
                this.DatabaseError?.Invoke(ex);
            }
            else if (Device.Device.Instance.ExceptionsHandler.ExceptionIsNetworkNotAvailable(ex))
            {
                // Without any connection the user is asked to connect; otherwise the server could not be reached.
                if (Device.Device.Instance.NetworkManager.GetCurrentConnectionType() == ConnectionType.None)
                {
                    // This event carries no exception, only EventArgs.Empty, so subscribers learn
                    // the cause solely from which event fired.
                    this.NetworkNotAvailable?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    this.NetworkError?.Invoke(ex);
                }
            }
            else
            {
                // Any exception that matched none of the tests above ends here, including network
                // failures that the device exception helper does not recognise.
                this.UnknowError?.Invoke(ex);
            }
        }

        /// <summary>
        /// True when the exception comes from the database; the database managers say which ones do.
        /// </summary>
        protected virtual bool CheckDatabaseException(Exception ex)
        {
            // By default no exception counts as a database one, so DatabaseError stays silent
            // unless a subclass overrides this.
            return false;
        }

        /// <summary>
        /// Passes the events of another manager on as events of this one.
        /// </summary>
        protected void ConnectToManager(IManager manager)
        {
            // Each call adds one more set of forwarders, so connecting the same manager twice
            // makes each of its events arrive here twice until it is disconnected as often.
            manager.AuthenticationError += this.Manager_AuthenticationError;
            manager.NetworkNotAvailable += this.Manager_NetworkNotAvailable;
            manager.NetworkError += this.Manager_NetworkError;
            manager.DatabaseError += this.Manager_DatabaseError;
            manager.UnknowError += this.Manager_UnknowError;
            manager.ValidationFailed += this.Manager_ValidationFailed;
            manager.BluetoothCommunicationFailed += this.Manager_BluetoothCommunicationFailed;
            manager.ServerError += this.Manager_ServerError;
            manager.ServerUnavailableError += this.Manager_ServerUnavailableError;
            manager.InternalServerError += this.Manager_InternalServerError;
            manager.ValidationError += this.Manager_ValidationError;
            manager.WarningError += this.Manager_WarningError;
            manager.UserLoggedOutError += this.Manager_UserLoggedOutError;
        }

        protected void DisconnectFromManager(IManager manager)
        {
            // Removes the same method-group handlers that ConnectToManager added; removing one
            // that was never added leaves the event unchanged.
            manager.AuthenticationError -= this.Manager_AuthenticationError;
            manager.NetworkNotAvailable -= this.Manager_NetworkNotAvailable;
            manager.NetworkError -= this.Manager_NetworkError;
            manager.DatabaseError -= this.Manager_DatabaseError;
            manager.UnknowError -= this.Manager_UnknowError;
            manager.ValidationFailed -= this.Manager_ValidationFailed;
            manager.BluetoothCommunicationFailed -= this.Manager_BluetoothCommunicationFailed;
            manager.ServerError -= this.Manager_ServerError;
            manager.ServerUnavailableError -= this.Manager_ServerUnavailableError;
            manager.InternalServerError -= this.Manager_InternalServerError;
            manager.ValidationError -= this.Manager_ValidationError;
            manager.WarningError -= this.Manager_WarningError;
            manager.UserLoggedOutError -= this.Manager_UserLoggedOutError;
        }

        #region Connected manager events

        /// <summary>
        /// Forwarders re-raise with this manager as sender, so subscribers see the outer manager as
        /// the source. Forwarded errors are not logged again, because HandleException is not called
        /// on this path.
        /// </summary>
        private void Manager_AuthenticationError(Exception ex) => this.AuthenticationError?.Invoke(ex);

        private void Manager_NetworkNotAvailable(object sender, EventArgs e) => this.NetworkNotAvailable?.Invoke(this, e);

        private void Manager_NetworkError(Exception ex) => this.NetworkError?.Invoke(ex);

        private void Manager_DatabaseError(Exception ex) => this.DatabaseError?.Invoke(ex);

        private void Manager_UnknowError(Exception ex) => this.UnknowError?.Invoke(ex);

        private void Manager_ValidationFailed(object sender, Exception e) => this.ValidationFailed?.Invoke(this, e);

        private void Manager_BluetoothCommunicationFailed(object sender, BluetoothException e) => this.BluetoothCommunicationFailed?.Invoke(this, e);

        private void Manager_ServerError(object sender, BadContentFormatException e) => this.ServerError?.Invoke(this, e);

        private void Manager_ServerUnavailableError(object sender, ServiceUnavailableException e) => this.ServerUnavailableError?.Invoke(this, e);

        private void Manager_InternalServerError(object sender, InternalServerErrorException e) => this.InternalServerError?.Invoke(this, e);

        private void Manager_ValidationError(object sender, ValidationException e) => this.ValidationError?.Invoke(this, e);

        private void Manager_WarningError(object sender, WarningException e) => this.WarningError?.Invoke(this, e);

        private void Manager_UserLoggedOutError(object sender, UserLoggedOutException e) => this.UserLoggedOutError?.Invoke(this, e);

        #endregion
    }
}
