namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    /// <summary>
    /// Represents SearchCustomPageMenuItemViewModel class
    /// </summary>
    internal class SearchCustomPageMenuItemViewModel : MenuItemViewModel
    {
        /// <summary>
        /// Gets or sets the plain text.
        /// </summary>
        /// <value>The plain text.</value>
        public string PlainText { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SearchCustomPageMenuItemViewModel"/> class.
        /// </summary>
        /// <param name="vm">The viewmodel.</param>
        public SearchCustomPageMenuItemViewModel(MenuItemViewModel vm)
        {
            // Copies every menu field from the source view model so it can be shown in search;
            // PlainText is not copied and must be set separately.
            this.BackgroundColor = vm.BackgroundColor;
            this.Data = vm.Data;
            this.FontFamily = vm.FontFamily;
            this.Icon = vm.Icon;
            this.ItemId = vm.ItemId;
            this.ItemType = vm.ItemType;
            this.Order = vm.Order;
            this.Page = vm.Page;
            this.Selected = vm.Selected;
            this.Title = vm.Title;
            this.UpperSeparator = vm.UpperSeparator;
        }
    }
}
