using System;
using System.Linq;
using System.Threading.Tasks;
using Fenrilor.Tests.Server;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models.Filters;
using Xunit;

namespace Fenrilor.Tests.Jobs
{
    /// <summary>
    /// The rules under the jobs of the programme, films and search, through the app's managers in-process, on the
    /// sample festival from stubs/Server (yesterday, today and tomorrow).
    /// </summary>
    public class ProgrammeRuleTests
    {
        private static async Task LoadSampleFestival()
        {
            await ServerFixture.LoadFestival();
        }

        [Fact]
        public async Task ProgrammeSplitsIntoUpcomingAndPastAtEachScreeningsEnd()
        {
            await LoadSampleFestival();
            var manager = new ScreeningManager();

            var all = await manager.GetScreenings();
            var upcoming = await manager.GetScreenings(true);
            var past = await manager.GetScreenings(false);

            // Every screening is in one list only; what has not ended yet is upcoming.
            Assert.Equal(all.Select(x => x.Id).OrderBy(x => x), upcoming.Concat(past).Select(x => x.Id).OrderBy(x => x));
            Assert.All(upcoming, x => Assert.True(x.Start.AddMinutes(x.DurationMinutes) >= DateTime.Now));
            // Upcoming from the soonest, past from the latest: tomorrow's package at 15:00 before the film at 20:00,
            // yesterday's film at 18:00 before the package at 16:00.
            Assert.Equal(new[] { 2002, 1002 }, upcoming.Where(x => x.Start.Date == DateTime.Today.AddDays(1)).Select(x => x.Id));
            Assert.Equal(new[] { 1001, 2001 }, past.Where(x => x.Start.Date == DateTime.Today.AddDays(-1)).Select(x => x.Id));
        }

        [Fact]
        public async Task SectionChipFindsItsFilmFilterAndNoneForAnUnknownSection()
        {
            await LoadSampleFestival();
            var manager = new FilterManager();

            // As the film detail's section chip asks: the films of that section.
            IntFilterItem shorts = await manager.GetIntFilterItem(FilterGroupType.Filmy, FilterContainerType.Sekce, 3);
            Assert.Equal(new[] { 104, 105 }, shorts.Ids);
            // A section that no filter holds, and the events' group that has no section filter, give none (the chip
            // then opens all films with a toast).
            Assert.Null(await manager.GetIntFilterItem(FilterGroupType.Filmy, FilterContainerType.Sekce, 9));
            Assert.Null(await manager.GetIntFilterItem(FilterGroupType.Event, FilterContainerType.Sekce, 3));
        }
    }
}
