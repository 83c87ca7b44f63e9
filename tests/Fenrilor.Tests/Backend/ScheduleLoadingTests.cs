/*
 * Loads the test schedule through BackendTestData and checks that the backend managers hand it
 * back joined together. Sections carry colours, films carry their sections, and screenings and
 * package screenings point back to their events and venues. Public events carry category colours,
 * and the festival configuration and ticketing type are read too. A second test checks that the
 * genre and venue filters count each film once. Each test reloads the schedule first, so its
 * assertions rest on the test data alone and not on the order the tests run in.
 */
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Xunit;

namespace Fenrilor.Tests.Backend
{
    public class ScheduleLoadingTests
    {
        [Fact]
        public async Task ScheduleIsLoadedAndJoinedTogether()
        {
            await BackendTestData.LoadSchedule();

            var sections = await new SectionManager().GetSections();
            // Colours are compared as eight-digit hex text with alpha first, so transparency is
            // part of the check.
            Assert.Equal("#FFFF0000", sections.Single(x => x.Id == 1).Color.ToString());
            Assert.Equal("#00000000", sections.Single(x => x.Id == 2).Color.ToString());

            Film film = await new FilmManager().GetFilmDetail(10);
            Assert.Equal(new[] { "Archive", "Competition" }, film.Sections.Select(x => x.DisplayName));
            Screening screening = film.Screenings.Single();
            // Assert.Same checks identity, so the screening's Event must be the very Film object
            // returned here, not an equal copy.
            Assert.Same(film, screening.Event);
            Assert.Equal(EventType.Film, screening.EventType);
            Assert.Equal("Main Hall", screening.VenueModel.DisplayName);
            Assert.Equal("First Film", screening.Title);

            // The package screening is listed apart from the film's own screenings, and its Event
            // is the package, not the film.
            Screening packageScreening = film.FilmPackageScreenings.Single();
            Assert.Equal(200, packageScreening.Id);
            Assert.Equal(EventType.FilmPackage, packageScreening.EventType);
            Assert.Equal("Shorts", packageScreening.Event.MainTitle);
            Assert.Equal("Small Hall", packageScreening.VenueModel.DisplayName);
            // Assert.Empty also fails on null, so a film without packages must still get an
            // existing, empty list.
            Assert.Empty((await new FilmManager().GetFilmDetail(11)).FilmPackageScreenings);

            PublicEvent panel = (await new EventManager().GetPublicEvents()).Single();
            Assert.Equal("#FF00FF00", panel.CategoriesData.Single().Color.ToString());
            Assert.Equal("Main Hall", panel.VenueModel.DisplayName);

            Configuration configuration = await DataManager.GetConfiguration();
            Assert.Equal("Test Festival", configuration.FestivalName);
            // PublicUpdateTimeout is a TimeSpan, and the test data gives it one hour.
            Assert.Equal(60, configuration.PublicUpdateTimeout.TotalMinutes);
            Assert.IsType<EventiveTicketingType>(await new TicketingManager().GetTicketingType(1));

            // An event's category that the festival's list lacks gets no colour; the events still load.
            await BackendTestData.LoadSchedule(BackendTestData.ScheduleXml.Replace("<string>Talk</string>", "<string>Talk</string><string>Jazz</string>"));
            // The reload replaces the earlier schedule. The expected order, Jazz then Talk,
            // differs from the XML, where Talk comes first, and the unknown Jazz gets the
            // transparent value.
            Assert.Equal(new[] { "Jazz #00000000", "Talk #FF00FF00" }, (await new EventManager().GetPublicEvents()).Single().CategoriesData.Select(x => x.DisplayName + " " + x.Color));
        }

        [Fact]
        public async Task FilmFiltersCountEachFilmOnce()
        {
            await BackendTestData.LoadSchedule();
            var manager = new FilmManager();

            var genres = await manager.GetFilmGenres();
            var venues = await manager.GetFilmVenues();

            // ItemCount is the number of films in each genre, and the entries are listed by name.
            Assert.Equal(new[] { "Comedy:1", "Drama:2" }, genres.Select(x => x.DisplayName + ":" + x.ItemCount));
            // The second film has two screenings in the small hall and counts there once.
            Assert.Equal(new[] { "Main Hall:1", "Small Hall:1" }, venues.Select(x => x.DisplayName + ":" + x.ItemCount));
        }
    }
}
