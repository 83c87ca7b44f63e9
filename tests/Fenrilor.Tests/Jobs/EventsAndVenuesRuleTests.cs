/*
 * Checks the rules behind the events and venues screens against loaded festival or schedule data.
 * It covers FilterManager finding a category filter by name, and VenueManager choosing venues with
 * or without a location. It also covers EventManager's flag for venues with events in my schedule,
 * and VenueItemViewModel's address, programme and distance text. The schedule test adds an event
 * to my schedule and removes it in a finally block, so the saved entry does not leak into other
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fenrilor.Tests.Backend;
using Fenrilor.Tests.Server;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Backend.Models.Filters;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Device.Location;
using Xunit;

namespace Fenrilor.Tests.Jobs
{
    /// <summary>
    /// The rules under the jobs of events and venues, through the app's managers and view models in-process.
    /// </summary>
    public class EventsAndVenuesRuleTests
    {
        [Fact]
        public async Task CategoryChipFindsItsEventFilterAndAnUnknownCategoryNone()
        {
            await ServerFixture.LoadFestival();
            var manager = new FilterManager();

            // As the detail's category chip asks: the event filters' category of that name.
            StringFilterItem talk = await manager.GetStringFilterItem(FilterGroupType.Category, FilterContainerType.PublicEvents, "Talk");
            // The category's filter carries the ids of its events, here 302 and 303.
            Assert.Equal(new[] { 302, 303 }, talk.Ids);
            // A category that no filter holds gives none (the chip then opens all events with a toast).
            Assert.Null(await manager.GetStringFilterItem(FilterGroupType.Category, FilterContainerType.PublicEvents, "Drama"));
        }

        [Fact]
        public async Task MapTakesVenuesWithALocationAndMarksTheOnesWithMyEvents()
        {
            await BackendTestData.LoadSchedule();
            var events = new EventManager();

            // With true only venues that have a location are returned, so Main Hall alone; with
            // false both venues come back.
            Assert.Equal(new[] { "Main Hall" }, (await new VenueManager().GetVenues(true)).Select(x => x.DisplayName));
            Assert.Equal(2, (await new VenueManager().GetVenues(false)).Count);
            // Before anything is saved, venue 1 holds none of my events.
            Assert.False(await events.HasVenueMyPublicEvents(1));

            // The schedule has exactly one public event, which is saved to my schedule here.
            Assert.True(await events.SaveMySchedulePublicEvent((await events.GetPublicEvents()).Single()));
            try
            {
                Assert.True(await events.HasVenueMyPublicEvents(1));
                Assert.False(await events.HasVenueMyPublicEvents(2));
            }
            finally
            {
                // Runs even when an assertion fails, so my schedule is left empty for later tests.
                await events.RemoveMySchedulePublicEvent((await events.GetMySchedulePublicEvents()).Single());
            }
        }

        [Fact]
        public void VenueItemJoinsItsAddressRowsAndCountsMyProgramme()
        {
            // Discarded read, kept only for its effect.
            _ = TestHost.Device;
            var venue = new Venue { Id = 5, DisplayName = "Mill", Address = new Address { Street = "Mill Lane", City = "Fenrilor", Country = "Czech Republic" } };

            // Two screenings and one public event of mine at this venue give the counts in the
            // programme text below.
            var mine = new VenueItemViewModel(venue, new List<Screening> { new Screening(), new Screening() }, new List<PublicEvent> { new PublicEvent() });
            // The address rows are joined with Environment.NewLine, while the programme text below
            // is expected with a literal carriage return and line feed.
            Assert.Equal("Mill Lane" + Environment.NewLine + "Fenrilor" + Environment.NewLine + "Czech Republic", mine.Address);
            Assert.True(mine.HasMyProgram);
            Assert.Equal("Screenings: 2\r\nEvents: 1", mine.FormattedProgram);
            // No location of the user: the distance says so.
            Assert.Equal("Location unknown", mine.FormattedDistance);

            // A null events list with no screenings gives no programme flag and an empty text
            // rather than a failure.
            var none = new VenueItemViewModel(venue, new List<Screening>(), null);
            Assert.False(none.HasMyProgram);
            Assert.Equal("", none.FormattedProgram);
        }
    }
}
