using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.DependencyServices;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.Tools.Notifications;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Extensions
{
    /// <summary>
    /// Adds screenings and public events to the personal schedule and removes them, with the
    /// reminder, the toast and the "MyScheduleStatusChanged" message that go with each change, and
    /// tells whether an item clashes in time with the rest of the schedule.
    /// </summary>
    public static class MyProgramExtensions
    {
        /// <summary>
        /// Compares the item with the personal schedule as it is stored now.
        /// </summary>
        public static async Task<bool> CouldOverlap(IScheduleItemViewModel item, BackgroundViewModel viewModel)
        {
            var myScheduleItems = await FenrilorItemsTools.GetMyScheduleItemsList(viewModel);

            return CouldOverlap(item, myScheduleItems);
        }

        /// <summary>
        /// True when another schedule entry runs at the same time as the item: 10:00-11:30 and
        /// 11:00-12:00 overlap, 10:00-11:00 and 11:00-12:00 do not. The same entry (same type and
        /// id) is skipped, and hotel stays never count, as they span whole days. A missing duration
        /// counts as zero.
        /// </summary>
        public static bool CouldOverlap(IScheduleItemViewModel item, IEnumerable<IScheduleItemViewModel> myScheduleItems)
        {
            if (item == null || myScheduleItems == null || item.Type == ScheduleItemType.HotelStay)
                return false;

            DateTime start = item.OrderDate;
            DateTime end = start.AddMinutes(item.DurationMinutes ?? 0);

            return myScheduleItems.Any(other => other != null
                && !(other.Type == item.Type && other.Id == item.Id)
                && other.Type != ScheduleItemType.HotelStay
                && other.OrderDate < end
                && start < other.OrderDate.AddMinutes(other.DurationMinutes ?? 0));
        }

        /// <summary>
        /// onChanged runs once the save has finished, whatever its result, so the caller can
        /// refresh its icons from the model.
        /// </summary>
        public static async Task<bool> AddToMyProgram(this IScheduleItemViewModel item, Screening model, Action onChanged, bool animated = true)
        {
            var manager = new ScreeningManager();

            return await AddToMyProgram(item, manager, () => manager.SaveMyProgramScreening(model), nameof(Screening), model.Id, onChanged, animated);
        }

        public static async Task<bool> AddToMyProgram(this IScheduleItemViewModel item, PublicEvent model, Action onChanged, bool animated = true)
        {
            var manager = new EventManager();

            return await AddToMyProgram(item, manager, () => manager.SaveMySchedulePublicEvent(model, false), nameof(PublicEvent), model.Id, onChanged, animated);
        }

        public static async Task RemoveFromMyProgram(this IScheduleItemViewModel item, Screening model, Action onChanged)
        {
            var manager = new ScreeningManager();
            bool ok;

            using (new ManagerAssistant(item as BackgroundViewModel, manager, string.Empty, true, false, true, true))
            {
                ok = await manager.RemoveMyProgramScreening(model);

                onChanged?.Invoke();
            }

            if (ok)
            {
                await NotificationFactory.DeleteNotificationByEventInfo(item.Id, item.Type);
                ToastNotification.Notify("RemovedFromSchedule".LocalizeResx());
                MessagingCenter.Send<IScheduleItemViewModel>(item, "MyScheduleStatusChanged");

                DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("MySchedule_ItemRemoved", new Dictionary<string, string>
                {
                    { FirebaseAnalyticsParameterName.ItemType, nameof(Screening) },
                    { FirebaseAnalyticsParameterName.ItemId, model.Id.ToString() }
                });
            }
        }

        private static async Task<bool> AddToMyProgram(IScheduleItemViewModel item, Framework.Data.Manager.IManager manager, Func<Task<bool>> save, string itemType, int itemId, Action onChanged, bool animated)
        {
            bool ok;

            using (new ManagerAssistant(item as BackgroundViewModel, manager, string.Empty, true, false, true, true))
            {
                // With animation on, the save takes at least one second so the busy state stays
                // visible.
                var loadingTask = save();
                var animatedTask = Task.Delay(animated ? 1000 : 0);

                await Task.WhenAll(loadingTask, animatedTask);

                ok = loadingTask.Result;

                onChanged?.Invoke();
            }

            if (ok)
            {
                await NotificationFactory.CreateNotification(item);
                ToastNotification.Notify("AddedToSchedule".LocalizeResx());
                MessagingCenter.Send<IScheduleItemViewModel>(item, "MyScheduleStatusChanged");

                DependencyService.Get<IFirebaseAnalyticsService>()?.LogEvent("MySchedule_ItemAdded", new Dictionary<string, string>
                {
                    { FirebaseAnalyticsParameterName.ItemType, itemType },
                    { FirebaseAnalyticsParameterName.ItemId, itemId.ToString() }
                });
            }

            return ok;
        }
    }
}
