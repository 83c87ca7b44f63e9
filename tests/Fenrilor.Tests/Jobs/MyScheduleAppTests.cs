/*
 * Drives the app through scripted commands and checks the printed screens for adding and removing
 * schedule items, their reminders, favourites and a note on a hotel stay. xUnit builds the class
 * once per test, so each test gets its own AppSession and calls FirstStart before running
 * commands; Dispose releases the session afterwards. Screens splits a run's output by prompt so
 * that each index matches a command. A later Run on the same session sees what earlier ones
 * stored, which is how favourites and reminders are checked across a restart.
 */
using System;
using Fenrilor.Tests.App;
using Xunit;

namespace Fenrilor.Tests.Jobs
{
    /// <summary>
    /// Through the program's screen (stubs/Host against stubs/Server): my schedule, reminders, favourites
    /// and notes. The items used lie on the festival's first and last day, so the screens don't depend on the hour.
    /// </summary>
    public class MyScheduleAppTests : IDisposable
    {
        /// <summary>
        /// A fresh session for each test instance, so no schedule, favourite or note carries over
        /// from another test.
        /// </summary>
        private readonly AppSession session = new AppSession();

        public void Dispose()
        {
            session.Dispose();
        }

        /// <summary>
        /// Runs the commands and gives the screen each one printed: [0] the start, [n] the n-th command's.
        /// </summary>
        private string[] Screens(params string[] commands)
        {
            // Splitting on a newline followed by the prompt gives the start screen at index 0 and
            // then one entry per command, each starting with its echoed command. For example,
            // three commands give four entries, and s[2] is what the second command printed.
            return session.Run(commands).Split("\n> ");
        }

        [Fact]
        public void AddAndRemoveFromDetailsWithRemindersListAndTable()
        {
            session.FirstStart();
            // The sample festival's last day is tomorrow, so reminder times for last-day items are
            // built from today plus one day rather than from a fixed date.
            DateTime lastDay = DateTime.Today.AddDays(1);
            // One continuous script: the screen indexes below count commands from one, so adding
            // or removing a command shifts every later assertion.
            string[] s = Screens("menu", "tap 6", "tap 5", "menu", "tap 16", "pick 15 1 hour before",
                "menu", "tap 4", "tap 9", "tap 20", "back", "menu", "tap 5", "tap 5", "tap 6", "back", "reminders",
                "menu", "tap 6", "tap 1", "tap 15", "tap 20", "back", "reminders");

            Assert.Matches("(?s)== My schedule ==.*Your schedule is empty.*5\\) \\* EventIcon · Programme\n +6\\) \\* • · Events", s[2]);
            Assert.Contains("== Festival programme ==", s[3]);
            // StartsWith ties the toast to this exact tap, because the toast is printed straight
            // after the echoed command.
            Assert.StartsWith("tap 20\nToast: Added to my schedule", s[10]);
            Assert.StartsWith("tap 6\nToast: Added to my schedule", s[15]);
            // Command 6 set the lead time to one hour, so the 20:00 screening's reminder falls at
            // 19:00 and the 10:00 workshop's reminder falls at 09:00.
            Assert.Contains($"at {lastDay:yyyy-MM-dd} 19:00: The Lighthouse Keeper · Small Hall", s[17]);
            // The reminder's arguments carry id 1002, the same screening id the rule tests use for
            // this film.
            Assert.Contains("(--notification EventReminder 1002 1)", s[17]);
            Assert.Contains($"at {lastDay:yyyy-MM-dd} 09:00: Sound Design Workshop · 10:00, Festival Club (--notification EventReminder 303 2)", s[17]);
            // Both items now sit under one day header in start order, so the 10:00 workshop comes
            // before the 20:00 screening.
            Assert.Matches("(?s)4\\) \\* \\w+, \\d+ \\w+ · ArrowUpIcon\n +5\\) \\* Sound Design Workshop .*\n +7\\) \\* DeleteIcon\n +8\\) \\* The Lighthouse Keeper ", s[19]);
            // The table spans the hours from 10:00 to 21:00 and places each item as a cell after
            // the hour rows.
            Assert.Matches("(?s)1\\) 10:00.*12\\) 21:00.*14\\) \\* PublicEventIcon · Sound Design Workshop.*15\\) \\* FilmIcon · The Lighthouse Keeper", s[20]);
            Assert.Contains("== The Lighthouse Keeper ==", s[21]);
            // Removing the item from its detail page gives the removal toast straight after the
            // tap.
            Assert.StartsWith("tap 20\nToast: Removed from my schedule", s[22]);
            Assert.Contains("Sound Design Workshop", s[23]);
            Assert.DoesNotContain("The Lighthouse Keeper", s[23]);
            // Removing the screening also cancels its reminder, while the workshop's reminder
            // stays scheduled.
            Assert.DoesNotContain("EventReminder 1002", s[24]);
            Assert.Contains("EventReminder 303 2", s[24]);
            // The phone keeps the alarm across starts.
            Assert.Contains("EventReminder 303 2", Screens("reminders")[1]);
        }

        [Fact]
        public void FavouritesAreKeptAcrossARestartAndShownInTheFavouritesLists()
        {
            session.FirstStart();
            string[] s = Screens("menu", "tap 4", "tap 1", "tap 1", "tap 9", "tap 1", "back", "tap 8", "tap 1", "back",
                "menu", "tap 5", "tap 5", "tap 1");
            Assert.Contains("You have no favourite films.", s[3]);
            Assert.Contains("Toast: Added to favourites", s[6]);
            Assert.Contains("Toast: Added to favourites", s[9]);
            Assert.Contains("Toast: Added to favourites", s[14]);

            s = Screens("menu", "tap 4", "tap 1", "tap 5", "tap 1", "back", "menu", "tap 5", "tap 1");
            Assert.Matches("(?s)== Films - Favourites ==.*4\\) \\* Short Films Package .*5\\) \\* The Lighthouse Keeper ", s[3]);
            Assert.DoesNotContain("Glass City", s[3]);
            Assert.Contains("Toast: Removed from favourites", s[5]);
            Assert.Contains("Short Films Package", s[6]);
            Assert.DoesNotContain("The Lighthouse Keeper", s[6]);
            Assert.Matches("(?s)== Events - Favourites ==.*Sound Design Workshop", s[9]);
            Assert.DoesNotContain("Talk with Eva Lind", s[9]);
        }

        [Fact]
        public void NoteOnAHotelStaySavedCancelledAndKeptSignedIn()
        {
            session.FirstStart();
            string[] s = Screens("menu", "tap 13", "tap 3", "tap 3", "tap 5", "tap 7", "menu", "tap 21", "tap 1",
                "type 17 Ask for a quiet room", "back", "answer 1", "back", "tap 1", "type 17 Late arrival", "answer 2");

            // The account's own screening (yesterday) stays in the schedule.
            Assert.StartsWith("tap 7\nToast: This item cannot be removed from your schedule.", s[6]);
            Assert.Contains("1) * Hotel Riverside · ClockIcon · Check-in ", s[8]);
            Assert.Contains("Dialog: Unsaved note", s[10]);
            // The dialog is modal: back waits for its answer.
            Assert.StartsWith("back\nThe dialog waits for an answer (answer N).\nDialog: Unsaved note", s[11]);
            Assert.Contains("1) * Hotel Riverside · NoteIcon · ClockIcon · Check-in ", s[13]);
            Assert.Contains("Dialog: Unsaved note", s[15]);
            Assert.Contains("[entry \"Ask for a quiet room\" ", s[16]);

            s = Screens("menu", "tap 6", "tap 3", "tap 4", "tap 7");
            Assert.Contains("7) * HotelStayIcon · Hotel Riverside · NoteIcon · ClockIcon · Check-in ", s[4]);
            Assert.Matches("(?s)== Hotel Riverside ==.*\\[entry \"Ask for a quiet room\" ", s[5]);
        }
    }
}
