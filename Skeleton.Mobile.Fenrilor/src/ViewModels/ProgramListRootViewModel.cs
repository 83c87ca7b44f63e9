/*
 * Builds the festival program screen's two lists, upcoming and past screenings, each grouped by
 * day. LoadDataInternal and ReloadItems both run RefreshData. It fetches the items, marks possible
 * overlaps, splits and groups them, and hands the groups to two child list view models. Each item
 * is wired to the navigation and ticket click handlers defined here, which open venue navigation
 * or buy or cancel a ticket and then refresh that item's icon.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Error.Log;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Framework.Device;
using Skeleton.Mobile.Framework.Device.Tools;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    class ProgramListRootViewModel : CancellationViewModel
    {
        public ProgramListViewModel UpcomingListViewModel { get; private set; }
        public ProgramListViewModel PastListViewModel { get; private set; }

        private bool isFavoritePreviousState;
        private bool isFavoriteActive;
        /// <summary>
        /// Setting this only raises the change notification and does not reload anything, so
        /// ReloadItems must be called afterwards for the new filter to take effect.
        /// </summary>
        public bool IsFavoriteActive
        {
            get { return isFavoriteActive; }
            set
            {
                isFavoriteActive = value;
                OnPropertyChanged("IsFavoriteActive");
            }
        }

        public ProgramListRootViewModel()
        {            
            isFavoritePreviousState = IsFavoriteActive;
        }

        protected override async Task<bool> LoadDataInternal()
        {
            return await RefreshData();
        }

        public async Task<bool> ReloadItems()
        {
            return await RefreshData();
        }

        private async Task<bool> RefreshData()
        {
            SetBackgroundWorking(true, "ProgramList_Loading".LocalizeResx());
            await AccountPermissionsAssistant.RefreshAccountScreenings();

            // The favourite flag filters what is fetched, and the two handlers are attached to
            // every item. Overlap checks then run one item at a time, each awaited before the
            // next.
            var all = await FenrilorItemsTools.GetFestivalProgramItemsList(this, IsFavoriteActive, null, Navigate_Click, Ticketing_Click);
            foreach (var item in all)
                item.CouldOverlap = await MyProgramExtensions.CouldOverlap(item, this);

            // Items are sorted by OrderDate and grouped by its calendar day. For example, upcoming
            // items at 18:00 and 10:00 on one day and one on the next day give two groups, the
            // first holding the 10:00 item before the 18:00 one.
            var upcoming = all.Where(x => x.IsUpcoming).OrderBy(x => x.OrderDate).GroupBy(x => x.OrderDate.Date).ToList();
            var past = all.Where(x => !x.IsUpcoming).OrderBy(x => x.OrderDate).GroupBy(x => x.OrderDate.Date).ToList();

            var upcomingCollection = new ObservableCollection<GroupItemViewModel<IScheduleItemViewModel>>();
            var pastCollection = new ObservableCollection<GroupItemViewModel<IScheduleItemViewModel>>();

            foreach (var item in upcoming)
            {
                upcomingCollection.Add(new GroupItemViewModel<IScheduleItemViewModel>(item));
            }
            foreach (var item in past)
            {
                pastCollection.Add(new GroupItemViewModel<IScheduleItemViewModel>(item));
            }

            // The child view models are created on the first load and fed new data afterwards, so
            // anything bound to them keeps the same instances across reloads.
            if (UpcomingListViewModel == null)
            {
                UpcomingListViewModel = new ProgramListViewModel(upcomingCollection, true, IsFavoriteActive);
            }
            else
            {
                UpcomingListViewModel.SetData(upcomingCollection, IsFavoriteActive);
            }

            if (PastListViewModel == null)
            {
                PastListViewModel = new ProgramListViewModel(pastCollection, false, IsFavoriteActive);
            }
            else
            {
                PastListViewModel.SetData(pastCollection, IsFavoriteActive);
            }

            // Photo loading is started but not awaited, so the busy state clears and true is
            // returned while photos may still be loading.
            StartLoadPhoto(all);

            SetBackgroundWorking(false);
            return true;
        }

        private void StartLoadPhoto(List<IScheduleItemViewModel> items)
        {
            // Photos load one at a time on a background task. Items that do not implement
            // IPhotoItemViewModel are skipped.
            Task.Run(async () =>
              {
                  foreach (var item in items)
                  {
                      if (item is IPhotoItemViewModel photoItem)
                          await photoItem.LoadPhoto();


                  }
              });
        }

        /// <summary>
        /// Items without ticketing ignore the click. Otherwise the click toggles: a bought ticket
        /// is cancelled, and an unbought one is bought.
        /// </summary>
        protected void Ticketing_Click(object sender, AbsProgramItemViewModel e)
        {
            if (e.Ticketing != null)
            {
                if (e.IsBought)
                {
                    CancelBuy_Click(sender, e);
                }
                else
                {
                    Buy_Click(sender, e);
                }
            }
        }

        protected async void Buy_Click(object sender, AbsProgramItemViewModel e)
        {
            var result = false;

            // The null branch only matters when this is called directly, since Ticketing_Click
            // already filters out items without ticketing.
            if (e.Ticketing != null)
            {
                result = await e.Ticketing.BuyTicket();
            }
            else
            {
                // Chyba
                await ErrorLog.Instance.AddRecord(ErrorTypes.Error, "Can't buy ticket, because ticketing is null");
                result = false;
            }

            // Only a successful purchase saves the screening to the user's program and refreshes
            // the item's icon. The assistant is disposed as soon as the save completes.
            if (result)
            {
                var screeningManager = new ScreeningManager();

                using (var assistant = new ManagerAssistant(this, screeningManager, "", false, false, true, true))
                {
                    await screeningManager.SaveMyProgramScreening(e.Screening, true);

                    e.RefreshIcon();
                }
            }
        }

        /// <summary>
        /// Offers navigation to the venue of the screening
        /// </summary>
        /// <param name="sender">event sender</param>
        /// <param name="item">screening</param>
        private async void Navigate_Click(object sender, AbsProgramItemViewModel item)
        {
            if (item.Screening.VenueModel?.Location != null)
            {
                // Empty parts are dropped before joining. For example, a venue with a name and a
                // city but no street gives "Name, City".
                var destinationName = string.Join(", ", new List<string>
                    {
                        item.Screening.VenueModel.DisplayName,
                        item.Screening.VenueModel.Address?.Street,
                        item.Screening.VenueModel.Address?.City
                    }.Where(x => !string.IsNullOrEmpty(x)));

                var result = await Device.Instance.Dialogs.ShowDialog("Venue_NavigateTitle".LocalizeResx(),
                    "Venue_NavigateToVenue".LocalizeResx(),
                    "Yes".LocalizeResx(), "No".LocalizeResx());

                // Navigation starts only when the user confirms. Declining the dialog leaves
                // nothing changed.
                if (result == DialogResult.Ok)
                    await GpsNavigationHelper.NavigateToVenue(item.Screening.VenueModel.Location, destinationName);

                destinationName = null;
            }
        }

        private async void CancelBuy_Click(object sender, AbsProgramItemViewModel e)
        {
            var result = false;
            if (e.Ticketing != null)
            {
                result = await e.Ticketing.CancelTicket();
            }
            else
            {
                // Chyba
                await ErrorLog.Instance.AddRecord(ErrorTypes.Error, "Can't cancel ticket, because ticketing is null");
                result = false;
            }

            // The bought flag is cleared before the icon is refreshed, so the icon shows the
            // cancelled state. Unlike buying, nothing is saved through ScreeningManager here.
            if (result)
            {
                e.RemoveIsBought();
                e.RefreshIcon();
            }
        }
    }
}
