/*
 * View model that shows the sign-in state of both accounts. Nearly every bound value is computed
 * on demand from UserManager.Instance. LoadDataInternal raises a single change notification for
 * all of them at once and rebuilds the only stored value, the Fenrilor photo. Each command either
 * signs out directly and reloads, or pushes the matching sign-in page without waiting for it.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Fenrilor.Views.LoginPages;
using Skeleton.Mobile.Framework.Controls.Forms.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels.LoginViewModels
{
    /// <summary>
    /// Both accounts on one screen: each panel shows the signed-in user, or a description, and one
    /// button that signs in or out.
    /// </summary>
    internal class LoginOverviewViewModel : CancellationViewModel
    {
        /// <summary>
        /// The only stored property value, because it has to be built as an ImageSource from raw
        /// bytes or from a file name.
        /// </summary>
        private ImageSource fenrilorUserPhoto;

        public LoginOverviewViewModel()
        {
            FenrilorLoginCommand = new SafetyCommand(FenrilorLoginCommand_Execute);
            EventiveLoginCommand = new SafetyCommand(EventiveLoginCommand_Execute);
        }

        /// <summary>
        /// Reads both login states again; the page calls it on every appearance, so a sign-in done
        /// on a pushed page shows on return.
        /// </summary>
        protected override async Task<bool> LoadDataInternal()
        {
            var result = await base.LoadDataInternal();

            // The fallback icon is used when no user is signed in or when the user has no photo;
            // both cases give null here.
            var photo = UserManager.Instance.CurrentUser?.Photo;
            // FromStream takes a factory, so a new MemoryStream over the same byte array can be
            // created each time the image is read.
            FenrilorUserPhoto = photo == null
                ? ImageSource.FromFile("userIcon_small.png")
                : ImageSource.FromStream(() => new MemoryStream(photo));

            // Passing null raises a change for every property.
            OnPropertyChanged(null);

            return result;
        }

        #region Commands

        public ICommand FenrilorLoginCommand { get; private set; }

        private async Task FenrilorLoginCommand_Execute(object obj)
        {
            // Sign-out is awaited before the reload, so the reload sees the signed-out state.
            if (IsFenrilorLoggedIn)
            {
                await UserManager.Instance.Logout();
                // Reloads so the photo, names and button text all reflect the sign-out.
                await LoadData();
            }
            else
            {
                // Sign-in happens on the pushed page, and nothing here waits for it.
                FenrilorPage.SafeGoToPage(new LoginFenrilorPage());
            }
        }

        public ICommand EventiveLoginCommand { get; private set; }

        private async Task EventiveLoginCommand_Execute(object obj)
        {
            if (IsEventiveLoggedIn)
            {
                var manager = new EventiveManager();
                // Empty loading text; the same manager instance is both wrapped by the assistant
                // and used for Logout.
                using (new ManagerAssistant(this, manager, string.Empty, true, false, true, true))
                {
                    await manager.Logout();
                }

                // Called after the assistant scope has closed.
                await LoadData();
            }
            else
            {
                FenrilorPage.SafeGoToPage(new LoginEventivePage());
            }
        }

        #endregion

        #region Properties

        public bool IsFenrilorLoggedIn => UserManager.Instance.IsLoggedIn;

        public bool IsNotFenrilorLoggedIn => !UserManager.Instance.IsLoggedIn;

        public ImageSource FenrilorUserPhoto
        {
            get { return fenrilorUserPhoto; }
            set
            {
                fenrilorUserPhoto = value;
                OnPropertyChanged(nameof(FenrilorUserPhoto));
            }
        }

        public string FenrilorUsername => UserManager.Instance.CurrentUser?.DisplayName;

        public string FenrilorEmail => UserManager.Instance.CurrentUser?.Login;

        /// <summary>
        /// Computed like the other values, so its text changes only when a notification is raised,
        /// such as the all-properties one in LoadDataInternal.
        /// </summary>
        public string FenrilorLoginButton => IsFenrilorLoggedIn ? "Profile_LogOut".LocalizeResx() : "Profile_Login".LocalizeResx();

        public bool IsEventiveLoggedIn => UserManager.Instance.IsEventiveLoggedIn;

        public bool IsNotEventiveLoggedIn => !UserManager.Instance.IsEventiveLoggedIn;

        public string EventiveUsername => UserManager.Instance.CurrentEventiveUser?.Name;

        public string EventiveEmail => UserManager.Instance.CurrentEventiveUser?.Email;

        /// <summary>
        /// Uses different resource keys from the Fenrilor button above.
        /// </summary>
        public string EventiveLoginButton => IsEventiveLoggedIn ? "LoginEventive_Logout".LocalizeResx() : "LoginEventive_Login".LocalizeResx();

        #endregion
    }
}
