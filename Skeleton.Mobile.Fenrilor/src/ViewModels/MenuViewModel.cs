using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Configuration;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// The side menu: the entries of the signed-in user's account, or the public ones, with the
    /// user's photo and name in the header, or the festival logo for a visitor.
    /// </summary>
    public class MenuViewModel : BackgroundViewModel
    {
        private List<MenuItemViewModel> menuItems = new List<MenuItemViewModel>();

        public MenuViewModel()
        {
            // A sign-in or sign-out changes which entries the menu offers.
            UserManager.Instance.LoginChanged += UserManager_LoginChanged;
        }

        /// <summary>
        /// Builds the entries from the menu data; the user's own list replaces the public one
        /// while someone is signed in.
        /// </summary>
        public async Task FillMenu()
        {
            var manager = new AllowedListManager();
            List<MenuItemData> items;

            using (new ManagerAssistant(this, manager, string.Empty, false, false, true, true))
            {
                if (UserManager.Instance.IsLoggedIn)
                    items = await manager.PrivateTypes();
                else
                    items = await manager.PublicTypes();
            }

            MenuItems = MenuFactory.GetMenu(items ?? new List<MenuItemData>());

            OnPropertyChanged(nameof(IsProfileInfoVisible));
            OnPropertyChanged(nameof(IsFestivalLogoVisible));
            OnPropertyChanged(nameof(PersonPhoto));
            OnPropertyChanged(nameof(UserName));
        }

        /// <summary>
        /// The entry that was marked stays marked when it is still in the new menu.
        /// </summary>
        private async void UserManager_LoginChanged(object sender, EventArgs e)
        {
            int? selectedId = MenuItems.FirstOrDefault(x => x.Selected)?.ItemId;

            await FillMenu();

            MarkItemAsSelected(selectedId);
        }

        /// <summary>
        /// Marks the entry with this id and unmarks the others; null unmarks all.
        /// </summary>
        public void MarkItemAsSelected(int? itemId)
        {
            foreach (var item in MenuItems)
            {
                item.Selected = itemId.HasValue && item.ItemId == itemId.Value;
            }
        }

        /// <summary>
        /// iOS keeps the tapped cell's highlight; dropping any set background makes every entry
        /// redraw with the colours of its own selection state.
        /// </summary>
        public void RepairItemBackgroundColorOniOS()
        {
            foreach (var item in MenuItems)
            {
                item.BackgroundColor = Color.Default;
            }
        }

        /// <summary>
        /// The hidden way to the maintenance page, for testers switching web services.
        /// </summary>
        public void EasterEgg()
        {
            (Application.Current.MainPage as RootPage)?.GoToPage(new MaintenancePage(new FenrilorConfigurationFactory()), null);
        }

        public List<MenuItemViewModel> MenuItems
        {
            get { return menuItems; }
            private set
            {
                menuItems = value;
                OnPropertyChanged(nameof(MenuItems));
            }
        }

        /// <summary>
        /// The getter always returns null, so the same entry can be chosen again; the chosen entry
        /// is shown as marked through its own Selected state.
        /// </summary>
        public MenuItemViewModel SelectedItem
        {
            get { return null; }
            set
            {
                if (value != null)
                {
                    (Application.Current.MainPage as RootPage)?.GoToPage(value);
                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        public bool IsProfileInfoVisible => UserManager.Instance.IsLoggedIn;

        public bool IsFestivalLogoVisible => !UserManager.Instance.IsLoggedIn;

        public byte[] PersonPhoto => UserManager.Instance.CurrentUser?.Photo;

        public string UserName => UserManager.Instance.CurrentUser?.DisplayName;
    }
}
