using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Fenrilor.Tests.App;
using Xunit;

namespace Fenrilor.Tests.Jobs
{
    /// <summary>
    /// One visitor's program (stubs/Host against stubs/Server) for the jobs of the programme, films and search, started once.
    /// </summary>
    public class ProgrammeSession : IDisposable
    {
        public readonly AppSession Session = new AppSession();

        public ProgrammeSession()
        {
            Session.FirstStart();
        }

        public void Dispose()
        {
            Session.Dispose();
        }
    }

    /// <summary>
    /// Through the program's screen: the festival programme list and table, films, their detail, filters and
    /// search. The sample festival runs yesterday, today and tomorrow; what today shows depends on the hour, so the
    /// steps use yesterday's and tomorrow's items.
    /// </summary>
    public class ProgrammeAppTests : IClassFixture<ProgrammeSession>
    {
        private static readonly CultureInfo English = new CultureInfo("en-GB");

        private readonly AppSession session;

        public ProgrammeAppTests(ProgrammeSession fixture)
        {
            session = fixture.Session;
        }

        private static string Day(int fromToday) => DateTime.Today.AddDays(fromToday).ToString("dddd, d MMMM", English);

        /// <summary>
        /// Runs the commands and gives the screen each one printed: [0] the start, [n] the n-th command's.
        /// </summary>
        private static string[] Screens(AppSession session, params string[] commands)
        {
            return session.Run(commands).Split("\n> ");
        }

        [Fact]
        public void ProgrammeListSearchActionsFavouritesAndTable()
        {
            string[] s = Screens(session, "menu", "tap 3", "type 5 zzzz", "type 5 package", "tap 9", "tap 7", "tap 1", "back",
                "tap 4", "tap 6", "tap 1", "tap 2", "tap 4", "tap 20", "back", "tap 18");

            // Grouped by day, the first day opened.
            Assert.Matches("(?s)== Festival programme ==.*Table.*Upcoming.*Past.*Search\\]\n  6\\) \\* \\w+day, [^\n]*\n  7\\) \\* ", s[2]);
            Assert.Contains(Day(1), s[2]);
            Assert.Contains("No upcoming programme.", s[3]);
            Assert.Matches("(?s)" + Day(1) + ".*7\\) \\* Short Films Package · MapPinIcon · Grand Cinema · ClockIcon · 15:00\n.*8\\) \\* NavigateIcon\n.*9\\) \\* AddScreeningIcon\n.*10\\) \\* BuyIcon", s[4]);
            Assert.DoesNotContain("Lighthouse", s[4]);
            Assert.Matches("^tap 9\nToast: Added to my schedule\n(?s).*9\\) \\* RemoveScreeningIcon", s[5]);
            Assert.Contains("== Short Films Package ==", s[6]);
            Assert.StartsWith("tap 1\nToast: Added to favourites", s[7]);
            // The past: yesterday, opened, then only its favourite screening.
            Assert.Matches("(?s)" + Day(-1) + ".*Short Films Package.*16:00.*The Lighthouse Keeper.*18:00", s[10]);
            Assert.Matches("(?s)" + Day(-1) + " · ArrowUpIcon\n.*Short Films Package", s[11]);
            Assert.DoesNotContain("Lighthouse", s[11]);

            // The table: today first, then tomorrow's venues and items; a cell opens its film, a venue its page.
            string tomorrow = DateTime.Today.AddDays(1).ToString("d MMM", English);
            Assert.Matches("(?s)" + DateTime.Today.ToString("d MMM", English) + ".*" + tomorrow + ".*Grand Cinema.*Small Hall.*Glass City · 20:00", s[12]);
            Assert.Matches("(?s)10:00.*21:00.*17\\) \\* Grand Cinema\n.*Small Hall\n.*Festival Club\n.*20\\) \\* Short Films Package · 15:00\n.*The Lighthouse Keeper · 20:00\n.*Sound Design Workshop · 10:00", s[13]);
            Assert.Matches("(?s)== Short Films Package ==.*Films.*Paper Birds.*Night Tram", s[14]);
            Assert.Matches("(?s)== Small Hall ==.*River Street 12.*1st floor", s[16]);

            // A day whose first item starts mid-hour keeps the hour in which its last item ends (20:00 to 21:37).
            using (var server = new TicketsAndUpdatesServer(("schedule.xml", "T10:00:00</Start><End>2021-10-30T12:00:00", "T10:45:00</Start><End>2021-10-30T12:45:00")))
            using (var later = new AppSession())
            {
                later.Options.AddRange(new[] { "--server", server.Address });
                later.FirstStart();
                Assert.Matches("(?s)10:00.*20:00\n.*21:00\n.*Grand Cinema.*Sound Design Workshop · 10:45", Screens(later, "menu", "tap 3", "tap 2", "tap 4")[4]);
            }
        }

        [Fact]
        public void FilmListSearchFiltersDetailGalleryAndChips()
        {
            string[] s = Screens(session, "menu", "tap 4", "type 3 horák", "type 3 zzz", "type 3 ", "tap 2", "tap 2", "tap 6", "back", "back",
                "tap 8", "tap 3", "back", "tap 7", "back", "tap 19", "tap 9", "back", "tap 1", "tap 1", "back", "back", "tap 6", "tap 1", "back", "tap 1");

            Assert.Matches("(?s)== Films ==.*Filters.*4\\) \\* Glass City.*Night Tram.*Northern Rivers.*Paper Birds.*Short Films Package.*9\\) \\* The Lighthouse Keeper", s[2]);
            // Search over titles, directors and actors: Milan Horák plays in The Lighthouse Keeper.
            Assert.Matches("(?s)4\\) \\* The Lighthouse Keeper[^\n]*\n?$", s[3].TrimEnd());
            Assert.Contains("No films found.", s[4]);
            Assert.Contains("9) * The Lighthouse Keeper", s[5]);
            Assert.Matches("(?s)== Film filters ==.*Sections.*Countries.*Genres.*Competition · 2.*Documentaries · 1.*Shorts · 2", s[6]);
            Assert.Matches("(?s)Countries\\] \\*.*Czech Republic · 3.*France · 2.*6\\) \\* Norway", s[7]);
            Assert.Matches("(?s)== Films - Norway ==.*2\\) \\* Northern Rivers[^\n]*$", s[8].TrimEnd());

            // The package: its screenings by start and its films; the gallery; the section chip.
            Assert.Matches("(?s)== Short Films Package ==.*16:00 - 16:27.*15:00 - 15:27.*Films.*19\\) \\* Paper Birds.*Night Tram", s[11]);
            Assert.Contains("== Short Films Package ==\n  1) - image", s[12]);
            Assert.Matches("(?s)== Films - Shorts ==.*Night Tram.*Paper Birds", s[14]);
            Assert.DoesNotContain("Glass City", s[14]);
            // A film of the package: its package's screenings, and its genre chip.
            Assert.Matches("(?s)== Paper Birds ==.*No dialogue.*Animation.*Screened in the package Short Films Package.*Screened in the package", s[16]);
            Assert.Matches("(?s)== Films - Animation ==.*Paper Birds", s[17]);

            Assert.Contains("Toast: Added to favourites", s[19]);
            Assert.Contains("Toast: Removed from favourites", s[20]);
            // Northern Rivers from the full list: its favourite shows in the favourites-only list.
            Assert.Matches("(?s)== Northern Rivers ==.*Documentaries.*Norway.*Ole Strand", s[23]);
            Assert.Contains("Toast: Added to favourites", s[24]);
            Assert.Matches("(?s)== Films - Favourites ==.*Northern Rivers", s[26]);
            Assert.DoesNotContain("Glass City", s[26]);
        }

        [Fact]
        public void SearchFindsCustomPagesByTheirText()
        {
            string[] s = Screens(session, "menu", "tap 10", "type 1 three days", "type 1 box office", "type 1 zzz", "type 1 box office", "tap 2");

            Assert.Matches("(?s)== Search ==.*Tickets and prices.*About the festival", s[2]);
            Assert.Matches("(?s)\\[entry \"three days\"\\]\n.*2\\) \\* • · About the festival\\s*$", s[3]);
            Assert.Matches("(?s)\\[entry \"box office\"\\]\n.*2\\) \\* • · Tickets and prices\\s*$", s[4]);
            Assert.Matches("\\[entry \"zzz\"\\]\\s*$", s[5]);
            Assert.Matches("(?s)== Tickets and prices ==.*id11", s[7]);
        }

        /// <summary>
        /// A festival whose data (the program's own copy of it) has a public-event filter group with no filter the app
        /// shows, a country with no filter, and more films than one batch of the list.
        /// </summary>
        [Fact]
        public void EmptyFilterGroupMissingChipFilterAndLoadMore()
        {
            using (var own = new AppSession())
            {
                own.FirstStart();
                string file = Path.Combine(own.Data, "Fenrilor_serialized_en-GB.xml");
                string xml = File.ReadAllText(file);
                int category = xml.IndexOf("<StringFilterContainer><Type>Category</Type>");
                int end = xml.IndexOf("</StringFilterContainer>", category);
                xml = xml.Substring(0, category) + "<IntFilterContainer><Type>Venue</Type><DisplayName>Venues</DisplayName><Items/></IntFilterContainer>" + xml.Substring(end + "</StringFilterContainer>".Length);
                xml = xml.Replace("<StringFilterItem><DisplayName>Norway</DisplayName><Ids><int>103</int></Ids><ItemCount>1</ItemCount></StringFilterItem>", "");
                xml = xml.Replace("</Films>", string.Concat(Enumerable.Range(1, 20).Select(i => $"<Film><SystemId>{900 + i}</SystemId><MainTitle>Extra Film {i:00}</MainTitle><Screenings/></Film>")) + "</Films>");
                File.WriteAllText(file, xml);

                string[] s = Screens(own, "menu", "tap 5", "tap 2", "menu", "tap 4", "tap 26", "tap 8");

                Assert.Matches("(?s)== Event filters ==.*No filters are available.", s[3]);
                // The first batch is 20: the end of the list loads the rest.
                Assert.Matches("(?s)== Films ==.*4\\) \\* Extra Film 01.*23\\) \\* Extra Film 20.*26\\) \\* Northern Rivers.*29\\) \\* The Lighthouse Keeper", s[5]);
                Assert.Contains("== Northern Rivers ==", s[6]);
                Assert.Matches("(?s)Toast: No filter found for this item.\n== Films ==.*Extra Film 01", s[7]);
            }
        }
    }
}
