/*
 * Supplies public events to the shared list loader by calling GetPublicEvents with true for
 * upcoming and false for past events, then packing both into an EventsSet.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Models;
using System.Linq;
using System.Threading.Tasks;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    internal class PublicEventListRootViewModel : AbsEventListRootViewModel
    {
        protected override async Task<EventsSet> LoadEvents(EventManager manager)
        {
            var outputUpcoming = await manager.GetPublicEvents(true);
            // Awaited after the upcoming call, so the two requests run one after the other.
            var output = await manager.GetPublicEvents(false);

            return new EventsSet
            {
                PastEvents = output.ToList<IEvent>(),
                UpcomingEvents = outputUpcoming.ToList<IEvent>()
            };
        }
    }
}
