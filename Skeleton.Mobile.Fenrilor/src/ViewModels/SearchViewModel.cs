/*
 * Builds a searchable list of custom pages. After the base load, it fetches the menu items allowed
 * for the current login state, keeps only the custom pages and loads each page's plain text. It
 * then filters those pages by the search text into MenuItems, which the view binds to. Setting
 * SearchText filters again, and choosing an item navigates the root page to it. The login-changed
 * handler reloads the pages; the constructor subscribes to it, and FollowLoginChanges can drop or
 * renew that subscription.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Tools.Text;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    internal class SearchViewModel : CancellationViewModel
    {
        /// <summary>
        /// Every custom page with its plain text; MenuItems is always a filtered subset of this
        /// list, and it stays null until the first load finishes.
        /// </summary>
        private List<SearchCustomPageMenuItemViewModel> allCustomMenuItems;
        private string searchText;
        private List<SearchCustomPageMenuItemViewModel> menuItems;

        /// <summary>
        /// Subscribing here means the page follows login changes from construction until
        /// FollowLoginChanges(false) detaches it.
        /// </summary>
        public SearchViewModel()
        {
            UserManager.Instance.LoginChanged += UserManager_LoginChanged;
        }

        /// <summary>
        /// Each step runs only if the one before it succeeded, and the search text is applied last
        /// so MenuItems is filled from the pages just loaded.
        /// </summary>
        protected override async Task<bool> LoadDataInternal()
        {
            var result = await base.LoadDataInternal();

            //Load custom pages
            if (result)
                result = await LoadCustomMenuItems();

            // Initialize search text
            if (result)
                OnSearchTextChanged();

            return result;
        }

        /// <summary>
        /// The public or private list is chosen by the login state at the moment of the call; the
        /// result is true once allCustomMenuItems holds a list, even an empty one.
        /// </summary>
        public async Task<bool> LoadCustomMenuItems()
        {
            var manager = new AllowedListManager();
            // The assistant is disposed when the block ends, including when one of the awaited
            // calls throws.
            using (new ManagerAssistant(this, manager))
            {
                List<MenuItemData> items;
                if (UserManager.Instance.IsLoggedIn)
                    items = await manager.PrivateTypes();
                else
                    items = await manager.PublicTypes();

                // Get all custom pages
                var customItems = items.Where(x => x.ItemType == MenuItemType.CustomPage).ToList();
                var menus = MenuFactory.GetMenu(customItems);
                allCustomMenuItems = await LoadPlainTexts(menus);
            }

            return allCustomMenuItems != null;
        }

        /// <summary>
        /// Plain texts are fetched one page after another. An item whose Data is null or does not
        /// parse as an integer page id is left out, so three items with Data "4", null and "x" give
        /// one result.
        /// </summary>
        private async Task<List<SearchCustomPageMenuItemViewModel>> LoadPlainTexts(List<MenuItemViewModel> customItems)
        {
            var output = new List<SearchCustomPageMenuItemViewModel>(customItems.Count); ;

            //Load plaintext for all custom pages
            foreach (var item in customItems)
            {
                if (int.TryParse(item.Data?.ToString(), out int pageId))
                {
                    var plaintext = await CustomPagesManager.Instance.GetCustomPagePlainText(pageId);
                    output.Add(new SearchCustomPageMenuItemViewModel(item) { PlainText = plaintext });
                }
            }

            return output;
        }

        /// <summary>
        /// The event source cannot await this handler, and the result of the reload is ignored.
        /// </summary>
        private async void UserManager_LoginChanged(object sender, EventArgs e)
        {
            await LoadCustomMenuItems();
        }

        /// <summary>
        /// The user manager lives as long as the app, so the page follows login changes only while
        /// it is shown; a search page that was left is not kept alive by them.
        /// </summary>
        internal void FollowLoginChanges(bool follow)
        {
            // Removing the handler first means repeated calls with true leave a single
            // subscription, not one per call.
            UserManager.Instance.LoginChanged -= UserManager_LoginChanged;
            if (follow)
                UserManager.Instance.LoginChanged += UserManager_LoginChanged;
        }

        /// <summary>
        /// Assigning the empty string goes through the setter, which runs this method once more
        /// with empty text; the outer call then continues and filters again.
        /// </summary>
        private void OnSearchTextChanged()
        {
            if (SearchText == null)
                SearchText = string.Empty;

            // Text typed before the pages are loaded is searched when the load ends.
            if (allCustomMenuItems == null)
                return;

            // Matching ignores case, so "Jazz" finds "jazz night".
            MenuItems = allCustomMenuItems.Where(x => x.PlainText.Contains(SearchText, StringComparison.OrdinalIgnoreCase)).ToList();
        }

        public string SearchText
        {
            get
            {
                return this.searchText;
            }
            // Every assignment raises the change notice and filters again, even when the value has
            // not changed.
            set
            {
                this.searchText = value;
                OnPropertyChanged(nameof(this.SearchText));
                OnSearchTextChanged();
            }
        }

        public List<SearchCustomPageMenuItemViewModel> MenuItems
        {
            get
            {
                return this.menuItems;
            }
            // Only this class replaces the list, and each filter produces a new list rather than
            // changing the old one.
            private set
            {
                this.menuItems = value;
                OnPropertyChanged(nameof(this.MenuItems));
            }
        }

        public SearchCustomPageMenuItemViewModel SelectedItem
        {
            get
            {
                // Always reads as null, so no item stays selected in the view.
                return null;
            }
            set
            {
                if (value != null)
                {
                    // Navigation happens only when the main page is a RootPage; otherwise the
                    // choice is ignored.
                    RootPage page = Application.Current?.MainPage as RootPage;
                    if (page != null)
                        page.GoToPage(value);
                }
            }
        }
    }
}
