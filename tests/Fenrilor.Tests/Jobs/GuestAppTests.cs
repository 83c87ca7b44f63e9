using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Fenrilor.Tests.App;
using Fenrilor.Tests.Server;
using Xunit;

namespace Fenrilor.Tests.Jobs
{
    /// <summary>
    /// One program (stubs/Host against stubs/Server) for the jobs of a guest's accreditations and stay: started once,
    /// signed in through the menu's Sign in (as jana, the guest with badges, hotel, travel, meetings and people
    /// here).
    /// </summary>
    public class GuestSession : IDisposable
    {
        public readonly AppSession Session = new AppSession();

        /// <summary>The signed-in menu's titles, the header first.</summary>
        public readonly List<string> Menu;

        public GuestSession()
        {
            Session.FirstStart();
            Menu = AppSession.Menu(Session.Run("menu", "tap 13", "tap 3", "menu"));
            Assert.Equal("Jana Nováková", Menu[0]);
        }

        public void Dispose()
        {
            Session.Dispose();
        }
    }

    /// <summary>
    /// Through the program's screen: accreditations, invitation, hotel stays, travel and transfers,
    /// meetings, who is here.
    /// </summary>
    public class GuestAppTests : IClassFixture<GuestSession>
    {
        private readonly GuestSession fixture;

        public GuestAppTests(GuestSession fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// Opens the menu entry, then runs the commands; gives the screen each printed: [0] the start, [1] the menu,
        /// [2] the entry's page, [n + 2] the n-th command's (the quit at the end left out).
        /// </summary>
        private string[] Open(string entry, params string[] commands)
        {
            string[] screens = fixture.Session.Run(new[] { "menu", "tap " + (fixture.Menu.IndexOf(entry) + 1) }.Concat(commands).ToArray()).Split("\n> ");
            return screens.Take(screens.Length - 1).ToArray();
        }

        /// <summary>
        /// The number of the first line of the screen holding the text, or null.
        /// </summary>
        private static string Line(string screen, string text)
        {
            Match match = Regex.Match(screen, @"^\s*(\d+)\) .*" + Regex.Escape(text), RegexOptions.Multiline);
            return match.Success ? match.Groups[1].Value : null;
        }

        /// <summary>
        /// Starts the program anew against a changed copy of the sample festival, signs in and opens the menu entry;
        /// gives the entry's page.
        /// </summary>
        private string Elsewhere(string entry, params (string File, string From, string To)[] changes)
        {
            using (var server = new TicketsAndUpdatesServer(changes))
            using (var session = new AppSession())
            {
                session.Options.AddRange(new[] { "--server", server.Address });
                session.FirstStart();
                return session.Run("menu", "tap 13", "tap 3", "menu", "tap " + (fixture.Menu.IndexOf(entry) + 1)).Split("\n> ")[5];
            }
        }

        [Fact]
        public void AccreditationsPullToRefreshDetailAndApplyPage()
        {
            string[] s = Open("Accreditation", "tap 1", "tap 3", "back", "tap 4");

            Assert.Matches(@"(?s)== Accreditations ==\n  1\) \[pull to refresh\]\n  2\) \* • · Filmmaker · Stage: Approved .*FEN-7001-JN\n  3\) \* • · Festival Club · .*FEN-7002-JN", s[2]);
            // The pull reloads the badges and ends the refreshing.
            Assert.Matches(@"(?s)\[pull to refresh\]\n.*Filmmaker.*Festival Club", s[3]);
            Assert.Matches(@"(?s)== Festival Club ==\n  1\) Fenrilor Film Festival\n  2\) From .*\nFrom .*Festival Club.*Jana Nováková.*FEN-7002-JN.*Stage: Approved", s[4]);
            Assert.Contains("Opened in another app: https://www.fenrilor.example/accreditation", s[6]);
        }

        [Fact]
        public void InvitationShowsTheLetterOrTheInfoText()
        {
            string[] s = Open("Invitation");

            Assert.Matches(@"== Invitation ==\n  1\) \[web\] \(page of \d+ characters\)\n  2\) Dear Jana Nováková,\n  3\) we are delighted to invite you to the Fenrilor Film Festival with your film The Lighthouse Keeper\.", s[2]);
            Assert.DoesNotContain("You have no invitation.", s[2]);

            // A guest whose invitation has no letter gets the info text instead.
            string page = Elsewhere("Invitation", ("accounts/jana.xml", "<Invitation><InvitationLetter>", "<Invitation><Note>"), ("accounts/jana.xml", "</InvitationLetter></Invitation>", "</Note></Invitation>"));
            Assert.Matches(@"== Invitation ==\n  1\) You have no invitation\.$", page);
        }

        [Fact]
        public void HotelStayDetailNavigatesOnlyWhenAsked()
        {
            string[] s = Open("Hotel", "tap 1", "tap 1", "answer 2", "tap 1", "answer 1");

            Assert.Matches(@"== Hotel stays ==\n  1\) \* Hotel Riverside · ClockIcon · Check-in .* · ClockIcon · Check-out ", s[2]);
            Assert.Matches(@"(?s)== Hotel Riverside ==\n  1\) \[toolbar Navigate\].*Jana Nováková.*Double.*Breakfast included\.", s[3]);
            Assert.Contains("Navigate to the venue?", s[4]);
            Assert.DoesNotContain("Navigation: to", s[5]);
            Assert.StartsWith("answer 1\nNavigation: to Hotel Riverside (50.0832, 14.412)", s[7]);
        }

        [Fact]
        public void TravelAndTransferTabsListsAndDetails()
        {
            string[] s = Open("Travel and transfers", "tap 4", "back", "tap 2", "tap 3");

            Assert.Matches(@"(?s)  1\) \[tab Travel\] \*\n  2\) \[tab Transfers\]\n  3\) \* Plane · PlaneDepartureIcon · Paris, CDG .*\n  4\) \* Train · PlaneDepartureIcon · Fenrilor, Main Station ", s[2]);
            Assert.Matches(@"(?s)== Travel ==\n  1\) Departure - Plane.*FX 1234.*Arrival - Train.*Vienna.*RJ 75", s[3]);
            Assert.Matches(@"\[tab Transfers\] \*\n  3\) \* Car · ClockIcon · .* · MapPinIcon · Pick-up: Airport, Terminal 1 · MapPinIcon · Drop-off: Hotel Riverside", s[5]);
            Assert.Matches(@"(?s)== Car ==.*40 minutes.*Ole Strand.*The driver waits", s[6]);

            // Without the permission for transfers their tab is left out.
            string page = Elsewhere("Travel and transfers", ("accounts/jana.xml", "<Transfers>true</Transfers>", "<Transfers>false</Transfers>"));
            Assert.Matches(@"== Travel and transfers ==\n  1\) \[tab Travel\] \*\n  2\) \* Plane ", page);
            Assert.DoesNotContain("[tab Transfers]", page);
        }

        [Fact]
        public void MeetingInMyScheduleOpensItsDetail()
        {
            // The meeting is today at 11:00: upcoming (in today's day, expanded first) before then, else past, in
            // today's day, which opens on a tap.
            var open = new List<string> { "tap 3" };
            string[] s = Open("My schedule", "tap 3");
            string meeting = Line(s[2], "Meeting · ");
            if (meeting == null)
            {
                open.Add("tap " + Line(s[3], DateTime.Today.ToString(", d MMMM · ", CultureInfo.GetCultureInfo("en-GB"))));
                meeting = Line(Open("My schedule", open.ToArray()).Last(), "Meeting · ");
            }
            else
            {
                open.Clear();
            }
            s = Open("My schedule", open.Append("tap " + meeting).ToArray());

            Assert.Matches(@"\* MeetingIcon · Meeting · ClockIcon · From .* 11:00 · ClockIcon · To .* 11:45 · MapPinIcon · Festival Club, table 4", s[s.Length - 2]);
            Assert.Matches(@"(?s)== Meeting ==\n  1\) Location\n  2\) Festival Club, table 4\n  3\) Attendees\n  4\) Pierre Dufour, Ole Strand\n  5\) Start\n  6\) .* 11:00.*End\n.*11:45", s.Last());
        }

        [Fact]
        public void WhoIsHereSearchAndAMessageStoredByTheServer()
        {
            string subject = "Panel " + Guid.NewGuid().ToString("N");
            string[] s = Open("Who is here", "type 1 director", "type 1 xyz", "type 1 ", "tap 4", "type 4 " + subject, "tap 1", "answer 1",
                "type 5 Would you join our panel on documentary sound?", "tap 1");

            Assert.Matches(@"(?s)== Who is here ==.*Lea Moreau.*Ole Strand.*Pierre Dufour", s[2]);
            Assert.Matches(@"(?s)Ole Strand.*Pierre Dufour", s[3]);
            Assert.DoesNotContain("Lea Moreau", s[3]);
            Assert.Contains("Nobody found.", s[4]);
            Assert.Matches(@"(?s)== New message ==.*To:\n  3\) Ole Strand", s[6]);
            // Without a text the message is not sent.
            Assert.Contains("Fill in the subject and the message.", s[8]);
            Assert.Matches(@"(?s)Toast: Message sent\n== Who is here ==", s[11]);
            string message = Directory.GetFiles(Path.Combine(ServerFixture.Store, "messages")).Select(File.ReadAllText).Single(x => x.Contains(subject));
            Assert.Contains("From: jana.novakova@example.org\nTo: Ole Strand (Id 6002)", message);
            Assert.EndsWith("Would you join our panel on documentary sound?\n", message);
        }
    }
}
