using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// The signed-in guest's own events, upcoming and past, each grouped by day.
    /// </summary>
    internal class MyEventListRootViewModel : CancellationViewModel
    {
        public MyEventListViewModel UpcomingListViewModel { get; private set; }

        public MyEventListViewModel PastListViewModel { get; private set; }

        /// <summary>
        /// Both list view models are set even when loading failed, so the tabs show empty lists.
        /// </summary>
        protected override async Task<bool> LoadDataInternal()
        {
            var manager = new EventManager();
            var events = new MyEventsSet();

            using (new ManagerAssistant(this, manager, string.Empty, true, false, true, true))
            {
                events.UpcomingEvents = await manager.GetMyEvents(true);
                events.PastEvents = await manager.GetMyEvents(false);
            }

            UpcomingListViewModel = new MyEventListViewModel(await CreateGroups(events.UpcomingEvents, true), true);
            PastListViewModel = new MyEventListViewModel(await CreateGroups(events.PastEvents, false), false);

            return events.UpcomingEvents != null || events.PastEvents != null;
        }

        /// <summary>
        /// One group per start day, in the order the manager returned the events.
        /// </summary>
        private async Task<List<GroupItemViewModel<MyEventItemViewModel>>> CreateGroups(List<MyEvent> events, bool isUpcoming)
        {
            var groups = new List<GroupItemViewModel<MyEventItemViewModel>>();

            if (events != null)
            {
                var items = new List<MyEventItemViewModel>();
                foreach (var myEvent in events)
                {
                    items.Add(await MyEventItemViewModel.CreateMyEventItemViewModel(myEvent, isUpcoming));
                }

                foreach (var group in items.GroupBy(x => x.OrderDate.Date))
                {
                    groups.Add(new GroupItemViewModel<MyEventItemViewModel>(group));
                }
            }

            return groups;
        }
    }
}
