using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Skeleton.Mobile.Framework.Device.Tools;
using Skeleton.Mobile.Framework.Error.Log;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// The personal schedule split into upcoming and past, each grouped by day. Opened from a
    /// reminder, it also opens the detail of the item the reminder was for.
    /// </summary>
    internal class MyScheduleListRootViewModel : CancellationViewModel
    {
        private ScheduleItemType? detailType;
        private int? detailId;

        public MyScheduleListRootViewModel()
        {
        }

        public MyScheduleListRootViewModel(ScheduleItemType detailType, int detailId)
        {
            this.detailType = detailType;
            this.detailId = detailId;
        }

        public MyScheduleListViewModel UpcomingListViewModel { get; private set; }

        public MyScheduleListViewModel PastListViewModel { get; private set; }

        protected override async Task<bool> LoadDataInternal()
        {
            var result = await base.LoadDataInternal();

            var all = await RefreshData();

            // The detail is opened once only, on the first load.
            if (detailType.HasValue)
            {
                all.FirstOrDefault(x => x.Type == detailType.Value && x.Id == detailId)?.OpenDetail();
                detailType = null;
                detailId = null;
            }

            return result;
        }

        /// <summary>
        /// Loads the schedule again into the same list view models, keeping their open days.
        /// </summary>
        public async Task ReloadData()
        {
            await RefreshData();
        }

        private async Task<List<IScheduleItemViewModel>> RefreshData()
        {
            SetBackgroundWorking(true);

            var all = await FenrilorItemsTools.GetMyScheduleItemsList(this, Navigate_Click, Ticketing_Click, Item_Deleted);

            // The schedule just loaded is the one every item is compared with.
            foreach (var item in all)
                item.CouldOverlap = MyProgramExtensions.CouldOverlap(item, all);

            var upcoming = CreateGroups(all.Where(x => x.IsUpcoming));
            var past = CreateGroups(all.Where(x => !x.IsUpcoming));
            var config = await CreateEmptyViewConfig();

            if (UpcomingListViewModel == null)
                UpcomingListViewModel = new MyScheduleListViewModel(upcoming, config, true);
            else
                UpcomingListViewModel.ChangeData(upcoming, config);

            if (PastListViewModel == null)
                PastListViewModel = new MyScheduleListViewModel(past, config, false);
            else
                PastListViewModel.ChangeData(past, config);

            StartLoadPhoto(all);

            SetBackgroundWorking(false);
            return all;
        }

        /// <summary>
        /// One group per calendar day, in time order.
        /// </summary>
        private List<GroupItemViewModel<IScheduleItemViewModel>> CreateGroups(IEnumerable<IScheduleItemViewModel> items)
        {
            return items.OrderBy(x => x.OrderDate)
                        .GroupBy(x => x.OrderDate.Date)
                        .Select(group => new GroupItemViewModel<IScheduleItemViewModel>(group))
                        .ToList();
        }

        /// <summary>
        /// The tiles of an empty schedule lead to the festival programme and to the public events,
        /// each shown only when the menu offers it, with the menu's icon and title.
        /// </summary>
        private async Task<MyScheduleEmptyViewConfig> CreateEmptyViewConfig()
        {
            var manager = new AllowedListManager();
            List<MenuItemData> menuItemDatas;
            using (new ManagerAssistant(this, manager, string.Empty, false, false, true, true))
            {
                if (UserManager.Instance.IsLoggedIn)
                    menuItemDatas = await manager.PrivateTypes();
                else
                    menuItemDatas = await manager.PublicTypes();
            }

            var festivalProgram = menuItemDatas?.FirstOrDefault(x => x.ItemType == MenuItemType.FestivalProgram);
            var publicEvents = menuItemDatas?.FirstOrDefault(x => x.ItemType == MenuItemType.OpenEvents);

            return new MyScheduleEmptyViewConfig
            {
                IsFestivalProgramTileVisible = festivalProgram != null,
                FestivalProgramMenuItemFontFamily = Application.Current.Resources[festivalProgram?.FontFamily ?? "FontAwesomeRegular"].ToString(),
                FestivalProgramMenuItemIcon = festivalProgram?.Icon ?? (string)Application.Current.Resources["ProgramIcon"],
                FestivalProgramMenuItemTitle = festivalProgram?.Title,
                IsPublicEventsTileVisible = publicEvents != null,
                PublicEventsMenuItemFontFamily = Application.Current.Resources[publicEvents?.FontFamily ?? "FontAwesomeRegular"].ToString(),
                PublicEventsMenuItemIcon = publicEvents?.Icon ?? (string)Application.Current.Resources["PublicEventIcon"],
                PublicEventsMenuItemTitle = publicEvents?.Title
            };
        }

        private void StartLoadPhoto(List<IScheduleItemViewModel> items)
        {
            // Not awaited: the lists show at once and the photos arrive one after another.
            Task.Run(async () =>
            {
                foreach (var item in items)
                {
                    if (item is IPhotoItemViewModel photoItem)
                        await photoItem.LoadPhoto();
                }
            });
        }

        private async void Item_Deleted(object sender, IScheduleItemViewModel e)
        {
            await ReloadData();
        }

        /// <summary>
        /// A bought ticket is cancelled, otherwise one is bought; a bought screening is saved to
        /// the schedule as bought.
        /// </summary>
        private async void Ticketing_Click(object sender, AbsProgramItemViewModel e)
        {
            if (e.Ticketing == null)
            {
                await ErrorLog.Instance.AddRecord(ErrorTypes.Error, "Can't buy/cancel ticket, because ticketing is null");
                return;
            }

            if (e.IsBought)
            {
                if (await e.Ticketing.CancelTicket())
                {
                    e.RemoveIsBought();
                    e.RefreshIcon();
                }
            }
            else if (await e.Ticketing.BuyTicket())
            {
                var screeningManager = new ScreeningManager();
                using (new ManagerAssistant(this, screeningManager, string.Empty, false, false, true, true))
                {
                    await screeningManager.SaveMyProgramScreening(e.Screening, true);
                }

                e.RefreshIcon();
            }
        }

        /// <summary>
        /// Offers navigation to the venue of the screening.
        /// </summary>
        private async void Navigate_Click(object sender, AbsProgramItemViewModel item)
        {
            if (item.Screening.VenueModel?.Location != null)
            {
                var destinationName = string.Join(", ", new List<string>
                    {
                        item.Screening.VenueModel.DisplayName,
                        item.Screening.VenueModel.Address?.Street,
                        item.Screening.VenueModel.Address?.City
                    }.Where(x => !string.IsNullOrEmpty(x)));

                var result = await Framework.Device.Device.Instance.Dialogs.ShowDialog("Venue_NavigateTitle".LocalizeResx(),
                    "Venue_NavigateToVenue".LocalizeResx(),
                    "Yes".LocalizeResx(), "No".LocalizeResx());

                if (result == DialogResult.Positive)
                    await GpsNavigationHelper.NavigateToVenue(item.Screening.VenueModel.Location, destinationName);
            }
        }
    }
}
