/*
 * Backs the user profile screen. It captures the current user from UserManager when constructed,
 * exposes that user's login, first name, last name and photo for binding, and offers a logout
 * command. Only the photo goes through a notifying property; the other values are read from the
 * stored user each time they are asked for.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Framework.Controls.Forms.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// Person Info view model
    /// </summary>
    class ProfileViewModel : ViewModel
    {
        #region Members

        private User model;
        private byte[] personPhoto;
        #endregion

        public ProfileViewModel()
        {
            // The user is captured once, so later changes to CurrentUser are not seen. It must be
            // non-null, because LoadPhoto and the getters dereference it without checks.
            model = UserManager.Instance.CurrentUser;
            LogoutCommand = new SafetyCommand(LogoutCommand_Execute);
            LoadPhoto();
        }

        #region Commands

        public ICommand LogoutCommand { get; private set; }
        private async Task LogoutCommand_Execute(object obj)
        {
            await UserManager.Instance.Logout();
            // Redirection waits for logout to finish. MainPage must be a RootPage, or the cast
            // yields null and this call fails. The analytics event is skipped when no service is
            // registered.
            await (Application.Current.MainPage as RootPage).RedirectToHomePage();
            DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("Logout");
        }

        #endregion
        void LoadPhoto()
        {
            PersonPhoto = model.Photo;
        }

        #region Properties
        public byte[] PersonPhoto
        {
            get
            {
                return personPhoto;
            }
            set
            {
                personPhoto = value;
                OnPropertyChanged("PersonPhoto");
            }
        }
        public string LoginEmail
        {
            get { return model.Login; }
        }
        public string Name
        {
            get { return model.FirstName; }
        }
        public string Surname
        {
            get { return model.Lastname; }
        }
        #endregion
    }
}
