/*
 * Each test loads the BackendTestData schedule, saves through a manager, reads the data back and
 * removes it again. ForceScheduleDataRefresh runs in between wherever the saved state must survive
 * a reload of the schedule.
 */
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database.Models;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Xunit;

namespace Fenrilor.Tests.Backend
{
    /// <summary>
    /// Favourites, my programme and notes written to the shipped database and read back.
    /// </summary>
    public class MyDataTests
    {
        [Fact]
        public async Task FavouritesAreSavedAndRemoved()
        {
            await BackendTestData.LoadSchedule();
            var manager = new FavoriteItemManager();

            Assert.True(await manager.AddFavoriteItem(11, EventType.Film));
            Assert.True(await manager.AddFavoriteItem(30, EventType.PublicEvent));

            Assert.True(await manager.CheckFavoriteItem(11, EventType.Film));
            // The same id under another EventType is a different favourite, so film 11 is not a
            // favourite package.
            Assert.False(await manager.CheckFavoriteItem(11, EventType.FilmPackage));
            Assert.Equal(11, (await manager.GetFavoriteFilms()).Single().SystemId);
            Assert.Equal(30, (await manager.GetFavoritePublicEvents()).Single().SystemId);
            // Favourite film 11 brings its two screenings, 110 and 111, in that order; the
            // favourite event 30 adds none.
            Assert.Equal(new[] { 110, 111 }, (await new ScreeningManager().GetFavoriteScreenings(true)).Select(x => x.Id));

            Assert.True(await manager.RemoveFavoriteItem(11, EventType.Film));
            Assert.True(await manager.RemoveFavoriteItem(30, EventType.PublicEvent));
            Assert.False(await manager.CheckFavoriteItem(11, EventType.Film));
            Assert.Empty(await manager.GetFavoritePublicEvents());
        }

        [Fact]
        public async Task MyProgrammeSurvivesAReload()
        {
            await BackendTestData.LoadSchedule();
            var manager = new ScreeningManager();
            // Screening 200 belongs to package 20, at venue 2.
            Screening packageScreening = (await manager.GetScreenings()).Single(x => x.Id == 200);

            // The true passed here comes back below as IsBought.
            Assert.True(await manager.SaveMyProgramScreening(packageScreening, true));
            await DataManager.ForceScheduleDataRefresh();

            Screening reloaded = (await manager.GetMyProgramScreenings()).Single();
            Assert.Equal(200, reloaded.Id);
            Assert.True(reloaded.IsBought);
            // The film in the package shows the same screening as in my programme.
            Assert.True((await new FilmManager().GetFilmDetail(10)).FilmPackageScreenings.Single().IsInMyProgram);
            // Venue 2 is where screening 200 takes place.
            Assert.True(await manager.HasVenueMyScreenings(2));

            Assert.True(await manager.RemoveMyProgramScreening(reloaded));
            await DataManager.ForceScheduleDataRefresh();
            Assert.Empty(await manager.GetMyProgramScreenings());
        }

        [Fact]
        public async Task PublicEventInMyScheduleSurvivesAReload()
        {
            await BackendTestData.LoadSchedule();
            var manager = new EventManager();

            Assert.True(await manager.SaveMySchedulePublicEvent((await manager.GetPublicEvents()).Single()));
            await DataManager.ForceScheduleDataRefresh();

            PublicEvent panel = (await manager.GetMySchedulePublicEvents()).Single();
            Assert.True(panel.IsInMySchedule);
            // No bought flag is passed when saving an event, and it reads back as not bought.
            Assert.False(panel.IsBought);

            Assert.True(await manager.RemoveMySchedulePublicEvent(panel));
            await DataManager.ForceScheduleDataRefresh();
            Assert.Empty(await manager.GetMySchedulePublicEvents());
        }

        [Fact]
        public async Task ANoteReplacesTheOldOneOfItsItemOnly()
        {
            await BackendTestData.LoadSchedule();
            var manager = new NoteManager();

            Assert.True(await manager.SaveNote(7, NoteType.Travel, "first"));
            Assert.True(await manager.SaveNote(7, NoteType.Meeting, "meeting"));
            // Saving Travel for item 7 again replaces "first", while the Meeting note of the same
            // item stays.
            Assert.True(await manager.SaveNote(7, NoteType.Travel, "second"));

            Assert.Equal("second", await manager.GetNote(7, NoteType.Travel));
            Assert.Equal("meeting", await manager.GetNote(7, NoteType.Meeting));
            // A note that was never saved reads as an empty string, not null.
            Assert.Equal("", await manager.GetNote(8, NoteType.Travel));
        }
    }
}
