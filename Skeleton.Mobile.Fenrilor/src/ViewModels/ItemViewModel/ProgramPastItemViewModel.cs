/*
 * Upcoming-program item variant for past screenings: builds the base view model with no ticketing
 * and the flag set to false.
 */
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Modules.Ticketing;

namespace Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel
{
    class ProgramPastItemViewModel : AbsProgramItemViewModel
    {
        public ProgramPastItemViewModel(Screening item, FenrilorItem fenrilorItem, bool isInMixedSchedule = false) : base(item, fenrilorItem, null, false, isInMixedSchedule)
        {
        }
    }
}
