/*
 * View model for signing in to and out of the Eventive account. One command works as a toggle.
 * When signed in, it signs out through a new EventiveManager. Otherwise it signs in with the bound
 * Email and Password. A second command opens another sign-in page. The displayed login values are
 * computed from UserManager.Instance and have no change notification of their own, so
 * RefreshLoginState must run after every action that may change them.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Fenrilor.Views.LoginPages;
using Skeleton.Mobile.Framework.Controls.Forms.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;

namespace Skeleton.Mobile.Fenrilor.ViewModels.LoginViewModels
{
    /// <summary>
    /// Eventive account: sign in with e-mail and password, or through the Fenrilor account, and
    /// sign out.
    /// </summary>
    internal class LoginEventiveViewModel : CancellationViewModel
    {
        /// <summary>
        /// Backing fields for the two form entries; they are not copied anywhere else by this
        /// class.
        /// </summary>
        private string email;
        private string password;

        public LoginEventiveViewModel()
        {
            LoginLogoutCommand = new SafetyCommand(LoginLogoutCommand_Execute);
            LoginFenrilorCommand = new SafetyCommand(LoginFenrilorCommand_Execute);
        }

        /// <summary>
        /// Re-reads the login state, e.g. after a sign-in through the Fenrilor account.
        /// </summary>
        protected override async Task<bool> LoadDataInternal()
        {
            // The base result is returned unchanged; the login state is re-read whether or not the
            // base load succeeded.
            var result = await base.LoadDataInternal();
            RefreshLoginState();
            return result;
        }

        #region Commands

        public ICommand LoginLogoutCommand { get; private set; }

        /// <summary>
        /// Signs out when signed in, otherwise signs in with the entered e-mail and password; the
        /// password is cleared after a successful sign-in.
        /// </summary>
        private async Task LoginLogoutCommand_Execute(object obj)
        {
            var manager = new EventiveManager();
            // A new manager is created for each tap, and this scope closes before
            // RefreshLoginState runs, so the state is read after the call has finished.
            using (new ManagerAssistant(this, manager, "Login_Loading".LocalizeResx(), true, false, true, true))
            {
                // The branch depends on the state at the moment of the tap; when signed in,
                // whatever is typed in Email and Password is ignored.
                if (IsEventiveLoggedIn)
                {
                    await manager.Logout();
                }
                else if (await manager.Login(Email, Password))
                {
                    // Cleared only when Login returns true; after a failed attempt both entries
                    // keep their text so it can be corrected.
                    Password = null;
                }
            }

            // Runs after sign-out, after a successful sign-in and after a failed one, because the
            // computed properties cannot announce their own changes.
            RefreshLoginState();
        }

        public ICommand LoginFenrilorCommand { get; private set; }

        private Task LoginFenrilorCommand_Execute(object obj)
        {
            // Navigation is not awaited; the handler returns a completed task only to fit the
            // Task-returning command signature.
            FenrilorPage.SafeGoToPage(new LoginEventiveViaFenrilorPage());
            return Task.CompletedTask;
        }

        #endregion

        /// <summary>
        /// Any new property that reads UserManager needs its name added here, or bindings to it
        /// will keep showing the old value.
        /// </summary>
        private void RefreshLoginState()
        {
            OnPropertyChanged(nameof(IsEventiveLoggedIn));
            OnPropertyChanged(nameof(IsNotEventiveLoggedIn));
            OnPropertyChanged(nameof(EventiveUsername));
            OnPropertyChanged(nameof(EventiveEmail));
        }

        #region Properties

        public string InfoText => "Login_EventiveDescription".LocalizeResx();

        public bool IsEventiveLoggedIn => UserManager.Instance.IsEventiveLoggedIn;

        /// <summary>
        /// Exact negation of IsEventiveLoggedIn, for bindings that need the inverse visibility.
        /// </summary>
        public bool IsNotEventiveLoggedIn => !UserManager.Instance.IsEventiveLoggedIn;

        /// <summary>
        /// Null when no Eventive user is set, through the null-conditional access.
        /// </summary>
        public string EventiveUsername => UserManager.Instance.CurrentEventiveUser?.Name;

        public string EventiveEmail => UserManager.Instance.CurrentEventiveUser?.Email;

        public string Email
        {
            get { return email; }
            set
            {
                email = value;
                OnPropertyChanged(nameof(Email));
            }
        }

        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        #endregion
    }
}
