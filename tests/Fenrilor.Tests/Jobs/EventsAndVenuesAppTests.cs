/*
 * Drives the signed-in app through its text screen to check public events, the user's own events,
 * venues and the map. EventsAndVenuesSession starts the app once and signs in. xUnit hands that
 * one instance to every test of EventsAndVenuesAppTests and disposes it after them, so all tests
 * share one running session. Each test sends commands, splits the printed output into one screen
 * per command, and matches the expected text on chosen screens.
 */
using System;
using System.Text.RegularExpressions;
using Fenrilor.Tests.App;
using Xunit;

namespace Fenrilor.Tests.Jobs
{
    /// <summary>
    /// One signed-in program (stubs/Host against stubs/Server) for the jobs of events and venues: started once,
    /// signed in through the menu's Sign in (as jana).
    /// </summary>
    public class EventsAndVenuesSession : IDisposable
    {
        public readonly AppSession Session = new AppSession();

        public EventsAndVenuesSession()
        {
            Session.FirstStart();
            // The third command's output must be the schedule page, which shows that signing in
            // went through before any test runs. If this assert fails, the fixture fails, and so
            // does every test in the class.
            Assert.Contains("== My schedule ==", Session.Run("menu", "tap 13", "tap 3"));
        }

        public void Dispose()
        {
            Session.Dispose();
        }
    }

    /// <summary>
    /// Through the program's screen: public events, own events, venues and the map.
    /// </summary>
    public class EventsAndVenuesAppTests : IClassFixture<EventsAndVenuesSession>
    {
        private readonly AppSession session;

        public EventsAndVenuesAppTests(EventsAndVenuesSession fixture)
        {
            session = fixture.Session;
        }

        /// <summary>
        /// Runs the commands and gives the screen each one printed: [0] the start, [n] the n-th command's.
        /// </summary>
        private string[] Screens(params string[] commands)
        {
            // Splitting on the prompt assumes no screen text itself contains a newline followed by
            // "> ".
            return session.Run(commands).Split("\n> ");
        }

        [Fact]
        public void PublicEventsSearchCategoryFilterDetailAndFavourites()
        {
            // Screen by screen: [2] the events list, [3] a search with no hit, [4] the search
            // "talk", [5] the cleared search, [6] the filters, [7] the Talk filter applied, [10]
            // the talk's detail, [11] after tapping its favourite action.
            string[] s = Screens("menu", "tap 5", "type 3 zzz", "type 3 talk", "type 3 ", "tap 2", "tap 3", "back", "back",
                "tap 6", "tap 1");
            // The talk is today at 17:00; its detail offers more actions before it starts, so its chip's number moves.
            string chip = Regex.Match(s[11], @"(\d+)\) \* Talk\n").Groups[1].Value;
            // This run starts from the menu again. Tap 6 opens the talk's detail, and [4] is its
            // Talk chip tapped, which opens the list filtered by Talk. [7] is the favourites
            // filter after going back twice.
            string[] t = Screens("menu", "tap 5", "tap 6", "tap " + chip, "back", "back", "tap 1");

            Assert.Matches("(?s)== Events ==.*Opening Party.*Sound Design Workshop.*Talk with Eva Lind", s[2]);
            Assert.Contains("No events found.", s[3]);
            Assert.Contains("Talk with Eva Lind", s[4]);
            Assert.DoesNotContain("Sound Design Workshop", s[4]);
            // The counts come from the sample data: one party, two talks and one workshop. Because
            // the Talk filter counts two, it keeps the workshop as well as the talk.
            Assert.Matches("(?s)== Event filters ==.*Party · 1.*Talk · 2.*Workshop · 1", s[6]);
            Assert.Matches("(?s)== Events - Talk ==.*Sound Design Workshop.*Talk with Eva Lind", s[7]);
            Assert.DoesNotContain("Opening Party", s[7]);
            Assert.Matches("(?s)== Talk with Eva Lind ==.*17:00 - 18:00.*Small Hall.*Industry", s[10]);
            Assert.Contains("Toast: Added to favourites", s[11]);
            Assert.Matches("(?s)== Events - Talk ==.*Sound Design Workshop", t[4]);
            Assert.Matches("(?s)== Events - Favourites ==.*Talk with Eva Lind", t[7]);
            Assert.DoesNotContain("Opening Party", t[7]);
        }

        [Fact]
        public void OwnEventsByDayWithDetailAndPastTab()
        {
            // The breakfast starts today at 9:00: upcoming (with a day of its own, expanded first) before then.
            bool breakfastUpcoming = DateTime.Now < DateTime.Today.AddHours(9);
            // Before 9:00 an extra step is needed to reach the dinner's detail, so the detail
            // lands at s[4] instead of s[3]. Both runs end with back and the past tab (tap 2).
            string[] s = breakfastUpcoming
                ? Screens("menu", "tap 17", "tap 5", "tap 6", "back", "tap 2")
                : Screens("menu", "tap 17", "tap 4", "back", "tap 2");

            Assert.Contains("== My events ==", s[2]);
            Assert.Equal(breakfastUpcoming, s[2].Contains("Filmmakers' Breakfast"));
            int detail = breakfastUpcoming ? 4 : 3;
            Assert.Contains("Awards Dinner · ClockIcon · From ", s[detail - 1]);
            Assert.Matches("(?s)== Awards Dinner ==.*21:00 - 23:00.*Grand Cinema.*Dinner for the jury.*Foyer", s[detail]);
            // Screen detail + 2 is the past tab, and it is empty exactly while the breakfast is
            // still upcoming. For example, at 8:30 detail is 4, and s[6] must say there are no
            // past events.
            Assert.Equal(breakfastUpcoming, s[detail + 2].Contains("You have no past events."));
        }

        [Fact]
        public void VenuesWithAddressProgrammeAndNavigation()
        {
            // [3] Small Hall's page, [4] the navigation question after tap 1, [5] declined with
            // answer 2, [7] accepted with answer 1, [8] after tap 14, [9] the talk opened with tap
            // 15.
            string[] s = Screens("menu", "tap 8", "tap 2", "tap 1", "answer 2", "tap 1", "answer 1", "tap 14", "tap 15");

            Assert.Matches("(?s)== Venues ==.*Grand Cinema.*Small Hall · MapPinIcon · River Street 12\n110 00 Fenrilor\nCzech Republic.*Festival Club", s[2]);
            Assert.Matches("(?s)== Small Hall ==.*1st floor.*120.*Lift available.*Short Films Package · MapPinIcon · Small Hall · ClockIcon · 16:00", s[3]);
            Assert.Contains("Navigate to the venue?", s[4]);
            Assert.DoesNotContain("Navigation:", s[5]);
            // Accepting prints the target with its coordinates, while the declined answer at [5]
            // prints no navigation line at all.
            Assert.Contains("Navigation: to Small Hall, River Street, Fenrilor (50.086, 14.4145)", s[7]);
            Assert.Matches("(?s)Talk with Eva Lind.*Northern Rivers", s[8]);
            Assert.Matches("(?s)== Talk with Eva Lind ==.*Small Hall", s[9]);
        }

        [Fact]
        public void MapPinsOpenTheirVenueAndTheHotel()
        {
            // [3] the Small Hall pin's info window, [4] that window tapped with tap 7, [6] the
            // hotel pin's info window after going back, [7] the hotel's page.
            string[] s = Screens("menu", "tap 9", "tap 4", "tap 7", "back", "tap 6", "tap 7");

            Assert.Matches("(?s)== Map ==.*map: 4 pins.*pin Grand Cinema.*pin Small Hall.*pin Festival Club.*pin Hotel Riverside", s[2]);
            Assert.Contains("info window Small Hall", s[3]);
            Assert.Matches("(?s)== Small Hall ==.*River Street 12", s[4]);
            Assert.Contains("info window Hotel Riverside", s[6]);
            // The hotel pin opens the stay page with its Check-in details rather than a venue
            // page.
            Assert.Matches("(?s)== Hotel Riverside ==.*Check-in", s[7]);
        }
    }
}
