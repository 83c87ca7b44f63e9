/*
 * Covers signing in and out, signing in to the second account through the festival account,
 * sign-in with Facebook and Google, and how the settings move reminders and switch the data
 * language. The constructor first-starts a fresh AppSession for each test and Dispose releases it,
 * so no sign-in outlasts a test. AppSession.Opened and AppSession.Menu read the opened pages and
 * the menu entries from the output; the menu's first entry shows whether a user is signed in.
 */
using System;
using System.IO;
using Fenrilor.Tests.App;
using Xunit;

namespace Fenrilor.Tests.Jobs
{
    /// <summary>
    /// Through the program's screen: sign-in, the Eventive account through the Fenrilor one, the login
    /// overview, the profile and the settings. Each test starts on a fresh data folder.
    /// </summary>
    public class SignInAppTests : IDisposable
    {
        private readonly AppSession session = new AppSession();

        public SignInAppTests()
        {
            session.FirstStart();
        }

        public void Dispose()
        {
            session.Dispose();
        }

        /// <summary>
        /// Runs the commands and gives the screen each one printed: [0] the start, [n] the n-th command's.
        /// </summary>
        private string[] Screens(params string[] commands)
        {
            return session.Run(commands).Split("\n> ");
        }

        [Fact]
        public void SignInLastsToTheNextStartAndTheProfileSignsOut()
        {
            // Signing in from the sign-in page goes on to My schedule, so this run opens exactly
            // these two pages.
            Assert.Equal(new[] { "Sign in", "My schedule" }, AppSession.Opened(session.Run("menu", "tap 13", "tap 3")));

            // A new run: the user's name in the menu shows the sign-in was stored; the profile's
            // sign-out then returns to the overview and restores the default menu entry.
            string[] s = Screens("menu", "tap 1", "tap 7", "menu");
            Assert.Equal("Jana Nováková", AppSession.Menu(s[1])[0]);
            Assert.Matches("(?s)== Profile ==.*jana.novakova@example.org.*Name.*Jana.*Surname.*Nováková.*Sign out", s[2]);
            Assert.Matches("(?s)== Fenrilor Film Festival ==.*Sign in", s[3]);
            Assert.Equal("(tap)", AppSession.Menu(s[4])[0]);
        }

        [Fact]
        public void EventiveThroughTheFenrilorAccountAndTheOverviewOfBothAccounts()
        {
            // The second account's sign-in link goes through the festival account's page and
            // returns a token to the app's own scheme.
            string[] s = Screens("menu", "tap 15", "tap 6", "tap 3", "tap 3", "back", "tap 3", "tap 3", "tap 8");

            Assert.Matches("(?s)== Sign in ==.*Festival account.*Sign in.*Eventive.*Sign in", s[2]);
            Assert.Contains("[Sign in with Fenrilor]", s[3]);
            Assert.Contains("3) * link Sign in as jana.novakova@example.org → cz.skeleton.fenrilor:/fenrilor_login?token=", s[4]);
            Assert.Matches("(?s)Jana Nováková.*jana.novakova@example.org.*\\[Sign out\\]", s[5]);
            // After back, the overview shows the second account signed in while the festival
            // account is still signed out.
            Assert.Matches("(?s)Festival account.*\\[Sign in\\].*Eventive.*Jana Nováková.*\\[Sign out\\]", s[6]);
            Assert.Matches("(?s)Festival account.*Jana Nováková.*\\[Sign out\\].*Eventive.*Jana Nováková.*\\[Sign out\\]", s[8]);
            // Signing out of the second account leaves the festival account signed in.
            Assert.Matches("(?s)Festival account.*Jana Nováková.*\\[Sign out\\].*Eventive.*Sign in to Eventive.*\\[Sign in\\]", s[9]);
        }

        [Fact]
        public void FacebookAndGoogleFromTheSignInPage()
        {
            string[] s = Screens("menu", "tap 13", "tap 4", "menu", "tap 1", "tap 7", "menu", "tap 13", "tap 5", "menu");

            // Each link leads to its service's sign-in address, and tapping either one signs in
            // the sample user.
            Assert.Matches("(?s)== Sign in ==.*4\\) \\* link Sign in with Facebook → https://www.facebook.com/.*5\\) \\* link Sign in with Google → https://accounts.google.com/", s[2]);
            Assert.Equal("Jana Nováková", AppSession.Menu(s[4])[0]);
            // The sign-out between the two taps shows that each provider signs in on its own.
            Assert.Equal("(tap)", AppSession.Menu(s[7])[0]);
            Assert.Equal("Jana Nováková", AppSession.Menu(s[10])[0]);
        }

        [Fact]
        public void LeadTimeMovesTheRemindersAndLanguageReloadsTheData()
        {
            // Reminders are listed before and after the lead-time change, which shows that the
            // change reschedules items already in the schedule.
            string[] s = Screens("menu", "tap 13", "tap 3", "reminders", "menu", "tap 15", "pick 15 1 hour before", "reminders", "pick 12 Česky");

            // No reminder exists right after sign-in, before a lead time has been picked.
            Assert.Contains("No reminders are scheduled.", s[4]);
            Assert.Contains("[picker Language: English (default) |", s[6]);
            Assert.Contains("[picker Reminder: 1 hour before |", s[7]);
            Assert.Matches(@"Reminder \d+ at \d{4}-\d\d-\d\d 20:00: Awards Dinner", s[8]);
            Assert.Matches("(?s)== Settings ==.*\\[picker Language: Česky \\|", s[9]);
            // Switching to Czech downloads the data again and stores it in a file named after the
            // new language.
            Assert.True(File.Exists(Path.Combine(session.Data, "Fenrilor_serialized_cs-CZ.xml")));
        }
    }
}
