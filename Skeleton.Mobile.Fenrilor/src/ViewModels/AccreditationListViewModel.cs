/*
 * Loads the accreditation page URL from the festival configuration, then the signed-in guest's
 * badges through BadgeManager, wrapping each in a group view model for the list. Choosing a badge
 * opens its detail page. Pull-to-refresh runs the same LoadData path with IsRefreshing set. The
 * assistant's fourth argument follows that flag, so it is off during a refresh and on for a normal
 * load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.Views;
using Skeleton.Mobile.Fenrilor.Views.Abstract;
using Skeleton.Mobile.Framework.Controls.Forms.Tools;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Essentials;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// The signed-in guest's accreditations (badges), and the festival's page where one can be
    /// applied for.
    /// </summary>
    internal class AccreditationListViewModel : CancellationViewModel
    {
        /// <summary>
        /// Replaced as a whole list through the Items setter, never changed in place, so one
        /// property change redraws the list.
        /// </summary>
        private List<AccreditationItemGroupViewModel> items;
        private bool isRefreshing;
        private string accreditationUrl;

        public AccreditationListViewModel()
        {
            PullToRefreshCommand = new SafetyCommand(PullToRefreshCommand_Execute);
            OpenUrlCommand = new SafetyCommand(OpenUrlCommand_Execute);
        }

        protected override async Task<bool> LoadDataInternal()
        {
            var result = await base.LoadDataInternal();

            // A null configuration leaves the URL null, so HasAccreditationUrl is false and
            // OpenUrlCommand does nothing.
            var configuration = await DataManager.GetConfiguration();
            accreditationUrl = configuration?.UrlAccreditationPage;
            // Raised by hand because HasAccreditationUrl is computed from the field and has no
            // setter to announce it.
            OnPropertyChanged(nameof(HasAccreditationUrl));

            var manager = new BadgeManager();
            using (new ManagerAssistant(this, manager, string.Empty, !IsRefreshing, false, true, true))
            {
                var badges = await manager.GetBadges();
                // Null badges become an empty list rather than null, so the list binds to no rows
                // instead of to nothing.
                Items = badges?.Select(x => new AccreditationItemGroupViewModel(x)).ToList() ?? new List<AccreditationItemGroupViewModel>();
            }

            return result;
        }

        public List<AccreditationItemGroupViewModel> Items
        {
            get { return items; }
            private set
            {
                items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        /// <summary>
        /// The getter always returns null, so the same badge can be opened again.
        /// </summary>
        public AccreditationItemGroupViewModel SelectedItem
        {
            get { return null; }
            set
            {
                if (value != null)
                {
                    FenrilorPage.SafeGoToPage(new AccreditationDetailPage(value.Badge, value.Validity));
                    // Raising the change makes the bound list read null back and drop its
                    // highlight.
                    OnPropertyChanged(nameof(SelectedItem));
                }
            }
        }

        public ICommand PullToRefreshCommand { get; private set; }

        private async Task PullToRefreshCommand_Execute(object obj)
        {
            // Set before LoadData so that LoadDataInternal sees a refresh in progress and passes
            // false to the ManagerAssistant for this load only.
            IsRefreshing = true;
            await LoadData();
            IsRefreshing = false;
        }

        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set
            {
                isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        public string EmptyViewText => "AccreditationList_Empty".LocalizeResx();

        public bool HasAccreditationUrl => !string.IsNullOrEmpty(accreditationUrl);

        public ICommand OpenUrlCommand { get; private set; }

        private async Task OpenUrlCommand_Execute(object obj)
        {
            if (HasAccreditationUrl)
            {
                await Launcher.OpenAsync(new Uri(accreditationUrl));
            }
        }
    }
}
