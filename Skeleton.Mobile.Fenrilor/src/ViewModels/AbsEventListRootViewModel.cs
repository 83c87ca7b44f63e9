/*
 * Loads one event set through an abstract hook and turns it into two grouped lists, one for
 * upcoming and one for past events. LoadDataInternal creates an EventManager and passes it to
 * LoadEvents inside a ManagerAssistant scope. It wraps each event in an item view model, groups
 * the items by start date, and stores the groups in UpcomingListViewModel and PastListViewModel.
 * Subclasses only choose which manager calls supply the events.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    internal abstract class AbsEventListRootViewModel : CancellationViewModel
    {
        public EventListViewModel UpcomingListViewModel { get; private set; }

        public EventListViewModel PastListViewModel { get; private set; }

        protected override async Task<bool> LoadDataInternal()
        {
            // Becomes true when at least one of the two event lists is non-null; if it stays
            // false, both list view models are still created, just with no groups.
            var result = false;

            var upcoming = new List<GroupItemViewModel<EventItemViewModel>>();
            var past = new List<GroupItemViewModel<EventItemViewModel>>();

            var manager = new EventManager();

            using (new ManagerAssistant(this, manager))
            {
                var events = await LoadEvents(manager);

                var outputUpcoming = events.UpcomingEvents;
                var outputPast = events.PastEvents;

                if (outputUpcoming != null)
                {
                    var upcomingItems = new List<EventItemViewModel>();

                    foreach (var item in outputUpcoming)
                    {
                        upcomingItems.Add(await EventItemViewModel.CreateEventItemViewModel(item, true));
                    }

                    // GroupBy keeps the order in which each date first appears, so events at 10:00
                    // and 18:00 on the same day share one group, and group order follows the
                    // source list because nothing here sorts it.
                    var upcomingGroup = upcomingItems.GroupBy(x => x.Event.Start.Date);

                    foreach (var group in upcomingGroup)
                    {
                        upcoming.Add(new GroupItemViewModel<EventItemViewModel>(group));
                    }

                    result = true;
                }

                if (outputPast != null)
                {
                    var pastItems = new List<EventItemViewModel>();

                    foreach (var item in outputPast)
                    {
                        // Past items are created with the second argument false, upcoming ones with
                        // true.
                        pastItems.Add(await EventItemViewModel.CreateEventItemViewModel(item, false));
                    }

                    var pastGroup = pastItems.GroupBy(x => x.Event.Start.Date);

                    foreach (var group in pastGroup)
                    {
                        past.Add(new GroupItemViewModel<EventItemViewModel>(group));
                    }



                    result = true;
                }
            }

            // These are assigned after the manager scope ends, so each load replaces both
            // properties even when both lists were null.
            UpcomingListViewModel = new EventListViewModel(upcoming, true);
            PastListViewModel = new EventListViewModel(past, false);

            return result;
        }

        protected abstract Task<EventsSet> LoadEvents(EventManager manager);
    }
}
