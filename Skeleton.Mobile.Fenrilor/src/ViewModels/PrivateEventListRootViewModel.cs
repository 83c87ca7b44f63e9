/*
 * Supplies events to the shared list loader by calling EventManager.GetEvents with true for
 * upcoming and false for past events, then packing both results into an EventsSet.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Models;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    internal class PrivateEventListRootViewModel : AbsEventListRootViewModel
    {
        protected override async Task<EventsSet> LoadEvents(EventManager manager)
        {
            var outputUpcoming = await manager.GetEvents(true);
            // This second request starts only after the first completes, because each call is
            // awaited in turn.
            var output = await manager.GetEvents(false);

            return new EventsSet
            {
                PastEvents = output.ToList<IEvent>(),
                UpcomingEvents = outputUpcoming.ToList<IEvent>()
            };
        }
    }
}
