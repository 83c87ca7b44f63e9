/*
 * Checks the overview, the news list with its search and refresh, the menu's custom pages and the
 * about-the-app screen by running commands and matching the printed screens.
 * OverviewAndNewsSession is a class fixture, so one first-started session is shared by the news
 * and custom-page tests. The overview test signs in, so it uses its own session to keep the shared
 * one signed out. Screens splits a run's output by prompt, and Number looks up an item's current
 * line number so that a tap does not depend on a layout that changes with the hour.
 */
using System;
using System.Text.RegularExpressions;
using Fenrilor.Tests.App;
using Xunit;

namespace Fenrilor.Tests.Jobs
{
    /// <summary>
    /// One visitor's program (stubs/Host against stubs/Server) for the jobs of the overview, news and custom pages, started once.
    /// </summary>
    public class OverviewAndNewsSession : IDisposable
    {
        /// <summary>
        /// Public so the test class can reach it through the fixture; xUnit disposes it after the
        /// class's last test.
        /// </summary>
        public readonly AppSession Session = new AppSession();

        public OverviewAndNewsSession()
        {
            // The first start runs once, here, before any test of the class.
            Session.FirstStart();
        }

        public void Dispose()
        {
            Session.Dispose();
        }
    }

    /// <summary>
    /// Through the program's screen: the overview, news, the menu's custom pages and about the app.
    /// </summary>
    public class OverviewAndNewsAppTests : IClassFixture<OverviewAndNewsSession>
    {
        private readonly AppSession session;

        public OverviewAndNewsAppTests(OverviewAndNewsSession fixture)
        {
            session = fixture.Session;
        }

        /// <summary>
        /// The screen each command printed: [0] the start, [n] the n-th command's.
        /// </summary>
        private static string[] Screens(string output)
        {
            // Takes output that has already been produced, so it can split a run from either the
            // shared session or a test's own session.
            return output.Split("\n> ");
        }

        /// <summary>
        /// The number of the line with the text on a screen.
        /// </summary>
        private static string Number(string screen, string text)
        {
            // Captures the digits in front of ") * " and the escaped text. For example, the line "
            // 11) * Go to the festival programme" gives "11", and no match gives an empty string.
            return Regex.Match(screen, @"(\d+)\) \* " + Regex.Escape(text)).Groups[1].Value;
        }

        [Fact]
        public void OverviewForAVisitorThenForASignedInUser()
        {
            // A session of its own, because signing in must not change the shared fixture's state
            // for the other tests.
            using (var own = new AppSession())
            {
                own.FirstStart();
                // Each tap opens a page and back returns to the overview, so odd indexes are the
                // opened pages and even ones are the overview again.
                string[] s = Screens(own.Run("tap 6", "back", "tap 9", "back", "tap 10", "back", "tap 5", "back", "tap 2"));

                Assert.Matches("(?s)== Fenrilor Film Festival ==.*2\\) \\* Sign in.*\\[Eventive\\].*News.*5\\) \\* Extra screening of The Lighthouse Keeper.*6\\) \\* All news"
                    + ".*Your schedule is empty.*9\\) \\* EventIcon · Programme.*10\\) \\* • · Events.*Festival programme.*Go to the festival programme", s[0]);
                // The next three programme items, each ending with its time.
                Assert.Equal(3, Regex.Matches(s[0], @"(?m)^ ?\d+\) \* .* · \d\d:\d\d$").Count);
                Assert.Contains("== News ==", s[1]);
                Assert.Contains("== Festival programme ==", s[3]);
                Assert.Contains("== Events ==", s[5]);
                Assert.Contains("== Sign in ==", s[9]);
                foreach (int i in new[] { 2, 4, 6, 8 })
                {
                    Assert.StartsWith("back\n== Fenrilor Film Festival ==", s[i]);
                }
                Assert.Contains("[web] file://" + own.Data + "/newsCustomPages/en-GB/id22/", s[7]);

                // The link's line number depends on how many upcoming items the overview lists, so
                // it is looked up instead of written in.
                string more = Number(s[0], "Go to the festival programme");
                // This run signs in with commands 3 and 4 and then returns to the overview, so
                // t[6] shows the overview for a signed-in user.
                string[] t = Screens(own.Run("tap " + more, "menu", "tap 13", "tap 3", "menu", "tap 2", "tap 9", "menu", "tap 2", "tap 2", "menu", "tap 2", "tap 3"));
                Assert.Contains("== Festival programme ==", t[1]);
                Assert.Contains("== My schedule ==", t[4]);
                // Signed in: the user's name instead of Sign in, no tiles, the first upcoming item of the schedule only.
                Assert.Matches("(?s)2\\) \\* Jana Nováková\n.*7\\) \\* My schedule · ArrowUpIcon\n  8\\) \\* [^\n]*\n  9\\) \\* Go to my schedule", t[6]);
                Assert.DoesNotContain("Your schedule is empty", t[6]);
                Assert.DoesNotContain("EventIcon · Programme", t[6]);
                Assert.Contains("== My schedule ==", t[7]);
                Assert.Matches("(?s)== Profile ==.*jana.novakova@example.org", t[10]);
                Assert.Matches("(?s)== Sign in ==.*Jana Nováková.*Eventive", t[13]);
            }
        }

        [Fact]
        public void NewsListSearchRefreshAndDetail()
        {
            string[] s = Screens(session.Run("menu", "tap 7", "type 1 lighthouse", "type 1 zzz", "type 1 programme", "tap 2", "tap 3"));

            // Opening the news list resets the app icon badge to zero.
            Assert.Contains("App icon badge: 0", s[2]);
            Assert.Matches("(?s)== News ==.*\\[pull to refresh\\].*3\\) \\* Extra screening of The Lighthouse Keeper · .*4\\) \\* The programme is out · ", s[2]);
            // Not published yet.
            Assert.DoesNotContain("And the winner is", s[2]);
            Assert.Contains("Extra screening", s[3]);
            Assert.DoesNotContain("The programme is out", s[3]);
            // A search with no hit shows the empty-list text instead of items.
            Assert.Contains("No news.", s[4]);
            Assert.DoesNotContain("Extra screening", s[5]);
            // A refresh empties the search.
            Assert.Matches("(?s)\\[entry \"\" Search news\\].*Extra screening.*The programme is out", s[6]);
            // The detail shows the web page first, then the title and the body as numbered lines.
            Assert.Matches("== Extra screening of The Lighthouse Keeper ==\n  1\\) \\[web\\] file://.*/newsCustomPages/en-GB/id22/\n"
                + "  2\\) Extra screening\n  3\\) The Lighthouse Keeper runs again on the last day at 20:00 in the Small Hall\\.", s[7]);
        }

        [Fact]
        public void CustomPagesOfTheMenuAndAboutTheApp()
        {
            string[] s = Screens(session.Run("menu", "tap 11", "tap 5", "menu", "tap 12", "menu", "tap 17", "tap 5", "tap 7"));

            // The page's text, and its link, which a tap follows.
            Assert.Contains("== Tickets and prices ==\n  1) [web] file://" + session.Data + "/custompages/en-GB/id11/\n  2) Tickets and prices\n"
                + "  3) A ticket costs 150 CZK; a festival pass costs 900 CZK.\n  4) Buy tickets in the app or at the box office of the Grand Cinema.\n"
                + "  5) * link Grand Cinema → https://www.fenrilor.example/venues/1", s[2]);
            Assert.Contains("== Tickets and prices ==\n  1) [web] https://www.fenrilor.example/venues/1", s[3]);
            Assert.Contains("== About the festival ==\n  1) [web] file://" + session.Data + "/custompages/en-GB/id12/", s[5]);
            // The version is matched only as three dot-separated numbers, so the check does not
            // depend on which version is built.
            Assert.Matches("(?s)== About the app ==.*Fenrilor\n.*Version\n.*\\d+\\.\\d+\\.\\d+\n.*\\[Send error report\\]", s[7]);
            // Send error report opens its own page, and back returns to about the app.
            Assert.Contains("== Error report ==", s[8]);
            Assert.Contains("== About the app ==", s[9]);
        }
    }
}
