/*
 * Builds the schedule lists the app shows by fetching screenings and public events, plus travels,
 * transfers, hotel stays, own events and meetings for a logged-in user, wrapping each record in an
 * IScheduleItemViewModel. Every fetch runs inside a ManagerAssistant using block bound to the
 * caller's BackgroundViewModel and the manager in use, with an empty string and both trailing
 * flags false. The public methods gather items and sort them by OrderDate; the two private helpers
 * return unsorted lists for GetMyScheduleItemsList to merge and sort. Where a nullable upcoming
 * flag is offered, true means upcoming only, false past only and null both. A null result from any
 * manager call adds no items.
 */
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Resources;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel.ProgramFactory;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.Tools
{
    /// <summary>
    /// Holds no state: each call creates fresh manager instances, so concurrent calls share nothing
    /// here.
    /// </summary>
    static class FenrilorItemsTools
    {
        /// <summary>
        /// Assembles the user's personal schedule: program screenings and public events first, then
        /// private items when logged in, then one sort over the combined list.
        /// </summary>
        public static async Task<List<IScheduleItemViewModel>> GetMyScheduleItemsList(BackgroundViewModel viewModel, EventHandler<MyProgramUpcomingItemViewModel>? navigateClick = null, EventHandler<MyProgramUpcomingItemViewModel>? buyClick = null, EventHandler<IScheduleItemViewModel>? deleteClick = null)
        {
            List<IScheduleItemViewModel> output = await GetPublicItemsList(viewModel, navigateClick, buyClick, deleteClick);

            // Anonymous users get only what GetPublicItemsList returns; travel, transfer, hotel,
            // own event and meeting data is fetched only after login.
            if (UserManager.Instance.IsLoggedIn)
                output.AddRange(await GetPrivateItemsList(viewModel, deleteClick));

            // OrderBy is a stable sort, so items with equal OrderDate keep insertion order: public
            // before private, and within each source upcoming before past. For example, a
            // screening and a meeting at the same time list the screening first.
            return output.OrderBy(x => x.OrderDate).ToList();
        }

        /// <summary>
        /// Builds the festival program from screenings and public events, choosing favorites or the
        /// full lists via onlyFavorites. The navigate and buy handlers reach only screening items;
        /// event items are created without them.
        /// </summary>
        public static async Task<List<IScheduleItemViewModel>> GetFestivalProgramItemsList(BackgroundViewModel viewModel, bool onlyFavorites, bool? upcoming = null, EventHandler<ProgramUpcomingItemViewModel>? navigateClick = null, EventHandler<ProgramUpcomingItemViewModel>? buyClick = null)
        {
            ScreeningManager screeningManager = new ScreeningManager();
            List<IScheduleItemViewModel> all = new List<IScheduleItemViewModel>();

            // The positional "false, false" used by the later assistants means the same as the
            // named finishAfterError: false and startPageBackgroundWorking: false here.
            using (var assistant = new ManagerAssistant(viewModel, screeningManager, string.Empty, finishAfterError: false, startPageBackgroundWorking: false))
            {
                // The test passes for true and null. For upcoming = null both this block and the
                // past block below run; for upcoming = false only the past block runs.
                if (upcoming != false)
                {
                    // The boolean argument picks upcoming (true) or past (false) records, matching
                    // the IsUpcoming value given to the factory below.
                    var upcomingScreenings = onlyFavorites ? await screeningManager.GetFavoriteScreenings(true) : await screeningManager.GetScreenings(true);
                    if (upcomingScreenings != null)
                    {
                        // IsInMixedSchedule is false because these items form the festival
                        // program, not the personal mixed schedule that GetPublicItemsList builds.
                        var upcomingItems = await ProgramItemsFactory.CreateUngroupedProgram(
                            viewModel,
                            new FenrilorProgramConfig()
                            {
                                Data = upcomingScreenings,
                                IsUpcoming = true,
                                IsInMixedSchedule = false,
                                NavigateClick = navigateClick,
                                BuyClick = buyClick
                            });
                        all.AddRange(upcomingItems);
                    }
                }

                if (upcoming != true)
                {
                    var pastScreenings = onlyFavorites ? await screeningManager.GetFavoriteScreenings(false) : await screeningManager.GetScreenings(false);
                    if (pastScreenings != null)
                    {
                        var screeningsItems = await ProgramItemsFactory.CreateUngroupedProgram(
                            viewModel,
                            new FenrilorProgramConfig()
                            {
                                Data = pastScreenings,
                                IsUpcoming = false,
                                IsInMixedSchedule = false,
                                NavigateClick = navigateClick,
                                BuyClick = buyClick
                            });
                        all.AddRange(screeningsItems);
                    }
                }

            }

            // The event fetch gets its own assistant, created only after the screening assistant's
            // using block has ended, so each assistant is tied to one manager.
            EventManager eventManager = new EventManager();
            using (var assistant = new ManagerAssistant(viewModel, eventManager, string.Empty, false, false))
            {

                if (upcoming != false)
                {
                    var upcomingPublicEvents = onlyFavorites ? await eventManager.GetFavoritePublicEvents(true) : await eventManager.GetPublicEvents(true);
                    if (upcomingPublicEvents != null)
                    {
                        foreach (var ev in upcomingPublicEvents)
                        {
                            // The second argument mirrors the upcoming flag. The last argument is
                            // false here, whereas GetPublicItemsList passes true and then attaches
                            // a delete handler.
                            all.Add(await PublicEventItemViewModel.CreatePublicEventItemViewModel(ev, true, true, false));
                        }
                    }
                }

                if (upcoming != true)
                {
                    var pastPublicEvents = onlyFavorites ? await eventManager.GetFavoritePublicEvents(false) : await eventManager.GetPublicEvents(false);
                    if (pastPublicEvents != null)
                    {
                        foreach (var ev in pastPublicEvents)
                        {
                            all.Add(await PublicEventItemViewModel.CreatePublicEventItemViewModel(ev, false, true, false));
                        }
                    }
                }

            }

            // Screenings and events are appended in separate passes, so this sort is what
            // interleaves them chronologically.
            return all.OrderBy(x => x.OrderDate).ToList();
        }

        /// <summary>
        /// Same flow as GetFestivalProgramItemsList, but every screening and event query is
        /// restricted to venueId and there is no favorites option.
        /// </summary>
        public static async Task<List<IScheduleItemViewModel>> GetFestivalProgramInVenue(BackgroundViewModel viewModel, int venueId, bool? upcoming = null, EventHandler<ProgramUpcomingItemViewModel>? navigateClick = null, EventHandler<ProgramUpcomingItemViewModel>? buyClick = null)
        {
            ScreeningManager screeningManager = new ScreeningManager();
            List<IScheduleItemViewModel> all = new List<IScheduleItemViewModel>();

            using (var assistant = new ManagerAssistant(viewModel, screeningManager, string.Empty, finishAfterError: false, startPageBackgroundWorking: false))
            {
                if (upcoming != false)
                {
                    // The venue id and the upcoming flag go straight to the manager. Null results
                    // are skipped as in the other methods.
                    var upcomingScreenings = await screeningManager.GetScreeningsInVenue(venueId, true);
                    if (upcomingScreenings != null)
                    {
                        var upcomingItems = await ProgramItemsFactory.CreateUngroupedProgram(
                            viewModel,
                            new FenrilorProgramConfig()
                            {
                                Data = upcomingScreenings,
                                IsUpcoming = true,
                                IsInMixedSchedule = false,
                                NavigateClick = navigateClick,
                                BuyClick = buyClick
                            });
                        all.AddRange(upcomingItems);
                    }
                }

                if (upcoming != true)
                {
                    var pastScreenings = await screeningManager.GetScreeningsInVenue(venueId, false);
                    if (pastScreenings != null)
                    {
                        var screeningsItems = await ProgramItemsFactory.CreateUngroupedProgram(
                            viewModel,
                            new FenrilorProgramConfig()
                            {
                                Data = pastScreenings,
                                IsUpcoming = false,
                                IsInMixedSchedule = false,
                                NavigateClick = navigateClick,
                                BuyClick = buyClick
                            });
                        all.AddRange(screeningsItems);
                    }
                }
            }

            // Events again use a separate assistant after the screening block has ended, keeping
            // one manager per assistant scope.
            EventManager eventManager = new EventManager();
            using (var assistant = new ManagerAssistant(viewModel, eventManager, string.Empty, false, false))
            {
                if (upcoming != false)
                {
                    var upcomingPublicEvents = await eventManager.GetPublicEventsInVenue(venueId, true);
                    if (upcomingPublicEvents != null)
                    {
                        foreach (var ev in upcomingPublicEvents)
                        {
                            all.Add(await PublicEventItemViewModel.CreatePublicEventItemViewModel(ev, true, true, false));
                        }
                    }
                }

                if (upcoming != true)
                {
                    var pastPublicEvents = await eventManager.GetPublicEventsInVenue(venueId, false);
                    if (pastPublicEvents != null)
                    {
                        foreach (var ev in pastPublicEvents)
                        {
                            all.Add(await PublicEventItemViewModel.CreatePublicEventItemViewModel(ev, false, true, false));
                        }
                    }
                }
            }

            // The merged venue list is sorted by OrderDate so screenings and events interleave.
            return all.OrderBy(x => x.OrderDate).ToList();
        }

        /// <summary>
        /// Collects the logged-in user's private entries from four managers, upcoming before past
        /// for each, and returns them unsorted for the caller to merge and sort. Every item here is
        /// built with isInMixedSchedule true.
        /// </summary>
        private static async Task<List<IScheduleItemViewModel>> GetPrivateItemsList(BackgroundViewModel viewModel, EventHandler<IScheduleItemViewModel>? deleteClick = null)
        {
            List<IScheduleItemViewModel> all = new List<IScheduleItemViewModel>();

            TravelAndTransferManager travelManager = new TravelAndTransferManager();
            using (var assistant = new ManagerAssistant(viewModel, travelManager, string.Empty, false, false))
            {
                //Travel
                var upcomingTravels = await travelManager.GetTravels(true);
                if (upcomingTravels != null)
                {
                    foreach (var tr in upcomingTravels)
                    {
                        // Each travel record yields two items, inbound and outbound, which share
                        // tr.Id. For example, two upcoming travels add four items.
                        all.Add(new TravelItemViewModel(tr.Inbound, tr.Id, isUpcoming: true, isInMixedSchedule: true));
                        all.Add(new TravelItemViewModel(tr.Outbound, tr.Id, isUpcoming: true, isInMixedSchedule: true));
                    }
                }

                var pastTravels = await travelManager.GetTravels(false);
                if (pastTravels != null)
                {
                    foreach (var tr in pastTravels)
                    {
                        all.Add(new TravelItemViewModel(tr.Inbound, tr.Id, isUpcoming: false, isInMixedSchedule: true));
                        all.Add(new TravelItemViewModel(tr.Outbound, tr.Id, isUpcoming: false, isInMixedSchedule: true));
                    }
                }
            }

            // Transfers reuse the same travelManager instance but run under a second assistant
            // scope, opened after the travel scope has ended.
            using (var assistant = new ManagerAssistant(viewModel, travelManager, string.Empty, false, false))
            {
                //Transfer
                var upcomingTransfers = await travelManager.GetTransfers(true);
                if (upcomingTransfers != null)
                {
                    foreach (var t in upcomingTransfers)
                        all.Add(new TransferItemViewModel(t, isUpcoming: true, isInMixedSchedule: true));
                }

                var pastTransfers = await travelManager.GetTransfers(false);
                if (pastTransfers != null)
                {
                    foreach (var t in pastTransfers)
                        all.Add(new TransferItemViewModel(t, isUpcoming: false, isInMixedSchedule: true));
                }
            }

            HotelStayManager hotelStayManager = new HotelStayManager();
            using (var assistant = new ManagerAssistant(viewModel, hotelStayManager, string.Empty, false, false))
            {
                //Hotel stay
                var upcomingStays = await hotelStayManager.GetHotelStays(true);
                if (upcomingStays != null)
                {
                    // Hotel stays follow the same pattern: one item per stay, flagged upcoming or
                    // past by which query returned it.
                    foreach (var s in upcomingStays)
                        all.Add(new HotelStayItemViewModel(s, isUpcoming: true, isInMixedSchedule: true));
                }

                var pastStays = await hotelStayManager.GetHotelStays(false);
                if (pastStays != null)
                {
                    foreach (var s in pastStays)
                        all.Add(new HotelStayItemViewModel(s, isUpcoming: false, isInMixedSchedule: true));
                }
            }

            EventManager eventManager = new EventManager();
            using (var assistant = new ManagerAssistant(viewModel, eventManager, string.Empty, false, false))
            {
                var upcomingMyPublicEvents = await eventManager.GetMyEvents(true);
                if (upcomingMyPublicEvents != null)
                {
                    foreach (var ev in upcomingMyPublicEvents)
                    {
                        // This factory takes only the record and the upcoming flag. Unlike public
                        // events, own events receive no delete handler here.
                        all.Add(await MyEventItemViewModel.CreateMyEventItemViewModel(ev, true));
                    }
                }

                var pastMyPublicEvents = await eventManager.GetMyEvents(false);
                if (pastMyPublicEvents != null)
                {
                    foreach (var ev in pastMyPublicEvents)
                    {
                        all.Add(await MyEventItemViewModel.CreateMyEventItemViewModel(ev, false));
                    }
                }
            }


            MeetingManager meetingsManager = new MeetingManager();
            using (var assistant = new ManagerAssistant(viewModel, meetingsManager, string.Empty, false, false))
            {
                //Upcoming
                var upcomingMeetings = await meetingsManager.GetMeetings(true);
                if (upcomingMeetings != null)
                {
                    // Meetings are wrapped one to one, like transfers and hotel stays.
                    foreach (var m in upcomingMeetings)
                        all.Add(new MeetingItemViewModel(m, isUpcoming: true, isInMixedSchedule: true));
                }

                //Past
                var pastMeetings = await meetingsManager.GetMeetings(false);
                if (pastMeetings != null)
                {
                    foreach (var m in pastMeetings)
                        all.Add(new MeetingItemViewModel(m, isUpcoming: false, isInMixedSchedule: true));
                }
            }

            // Left unsorted on purpose: GetMyScheduleItemsList sorts the public and private items
            // together.
            return all;
        }

        /// <summary>
        /// Collects the screenings and public events the user has put in their program. Both kinds
        /// get the delete handler, screenings through MyProgramConfig.ItemDeleted and events by
        /// subscription, so items can be removed from the schedule.
        /// </summary>
        private static async Task<List<IScheduleItemViewModel>> GetPublicItemsList(BackgroundViewModel viewModel, EventHandler<MyProgramUpcomingItemViewModel>? navigateClick = null, EventHandler<MyProgramUpcomingItemViewModel>? buyClick = null, EventHandler<IScheduleItemViewModel>? deleteClick = null)
        {
            ScreeningManager screeningManager = new ScreeningManager();
            List<IScheduleItemViewModel> all = new List<IScheduleItemViewModel>();
            using (var assistant = new ManagerAssistant(viewModel, screeningManager, string.Empty, false, false))
            {
                var upcomingScreenings = await screeningManager.GetMyProgramScreenings(true);
                if (upcomingScreenings != null)
                {
                    // MyProgramConfig is used instead of FenrilorProgramConfig, with
                    // IsInMixedSchedule true and ItemDeleted set, so these screening items match
                    // the mixed schedule.
                    var upcomingMyProgramItems = await ProgramItemsFactory.CreateUngroupedProgram(
                        viewModel,
                        new MyProgramConfig()
                        {
                            Data = upcomingScreenings,
                            IsUpcoming = true,
                            IsInMixedSchedule = true,
                            NavigateClick = navigateClick,
                            BuyClick = buyClick,
                            ItemDeleted = deleteClick
                        });

                    all.AddRange(upcomingMyProgramItems);
                }

                var pastProgramScreenings = await screeningManager.GetMyProgramScreenings(false);
                if (pastProgramScreenings != null)
                {
                    var pastProgramItems = await ProgramItemsFactory.CreateUngroupedProgram(
                        viewModel,
                        new MyProgramConfig()
                        {
                            Data = pastProgramScreenings,
                            IsUpcoming = false,
                            IsInMixedSchedule = true,
                            NavigateClick = navigateClick,
                            BuyClick = buyClick,
                            ItemDeleted = deleteClick
                        });
                    all.AddRange(pastProgramItems);
                }
            }

            EventManager eventManager = new EventManager();
            using (var assistant = new ManagerAssistant(viewModel, eventManager, string.Empty, false, false))
            {
                var upcomingMyProgramPublicEvents = await eventManager.GetMySchedulePublicEvents(true);
                if (upcomingMyProgramPublicEvents != null)
                {
                    foreach (var ev in upcomingMyProgramPublicEvents)
                    {
                        // The final true argument marks these events as part of the personal
                        // program. The festival methods pass false and attach no handler.
                        var eventItem = await PublicEventItemViewModel.CreatePublicEventItemViewModel(ev, true, true, true);
                        // When deleteClick is null, subscribing it to the event adds nothing, so
                        // the item still works without a delete callback.
                        eventItem.ItemDeleted += deleteClick;
                        all.Add(eventItem);
                    }
                }


                var pastMyProgramPublicEvents = await eventManager.GetMySchedulePublicEvents(false);
                if (pastMyProgramPublicEvents != null)
                {
                    foreach (var ev in pastMyProgramPublicEvents)
                    {
                        var eventItem = await PublicEventItemViewModel.CreatePublicEventItemViewModel(ev, false, true, true);
                        eventItem.ItemDeleted += deleteClick;
                        all.Add(eventItem);
                    }
                }
            }

            // Returned unsorted. GetMyScheduleItemsList appends private items and then sorts the
            // combined list.
            return all;
        }
    }
}
