/*
 * Exercises the schedule, reminder and note logic directly through the app's managers and view
 * models, without the command-driven screen. Every test goes through OnUi, which loads the sample
 * festival, makes sure an App instance exists, empties the stored schedule and then passes the
 * screening list to the test body, all on the host's UI thread. A TaskCompletionSource carries the
 * body's result or exception back to xUnit, so a failed assertion inside the posted callback still
 * fails the test. Row wraps a Screening as an IScheduleItemViewModel so that the extension methods
 * receive the same kind of item the lists give them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fenrilor.Tests.Server;
using Skeleton.Mobile.Fenrilor.Backend.DataAccess.Database;
using Skeleton.Mobile.Fenrilor.Backend.Managers;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.Host;
using Skeleton.Mobile.Fenrilor.Host.App.DependencyServices;
using Skeleton.Mobile.Fenrilor.ViewModels;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Fenrilor.ViewModels.ItemViewModel;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace Fenrilor.Tests.Jobs
{
    /// <summary>
    /// In the test process: the rules under my schedule, reminders and notes (MyProgramExtensions,
    /// NotificationFactory, the schedule built from the database, the noted details) on the sample festival
    /// downloaded from stubs/Server, run on the host's UI thread with the app made, as on the phone.
    /// </summary>
    public class MyScheduleRuleTests
    {
        /// <summary>
        /// Runs the body on the host's UI thread, where the app lives and its awaits come back.
        /// </summary>
        private static Task OnUi(Func<List<Screening>, Task> body)
        {
            // The value is discarded, so this read is kept only for its side effect when the
            // property is first touched, on the test thread and before any work is posted.
            _ = ServerFixture.Address;
            // Lets the test await work that runs elsewhere; without it, the returned task would
            // complete before the body had run.
            var done = new TaskCompletionSource<bool>();
            // Post queues the async lambda on the UI thread and returns at once; the awaits inside
            // resume on that same thread.
            Program.Ui.Post(async _ =>
            {
                try
                {
                    await ServerFixture.LoadFestival();
                    // Only the first test in the process creates the app; later tests reuse the
                    // existing Application.Current.
                    if (Application.Current == null)
                    {
                        new Skeleton.Mobile.Fenrilor.App();
                    }
                    var screenings = await new ScreeningManager().GetScreenings();
                    // Removing every stored item gives each body an empty schedule to start from,
                    // because the stored schedule can outlast an earlier test.
                    foreach (var screening in screenings.Where(x => x.IsInMyProgram))
                    {
                        await new ScreeningManager().RemoveMyProgramScreening(screening);
                    }
                    await body(screenings);
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    // Any exception, including an assertion failure, faults the task, so xUnit
                    // reports it instead of it being lost on the UI thread.
                    done.SetException(e);
                }
            }, null);
            return done.Task;
        }

        [Fact]
        public Task OverlapFollowsTheStoredSchedule()
        {
            return OnUi(async screenings =>
            {
                // Glass City 20:00-21:45 and Northern Rivers from 20:30, on the festival's second day.
                Screening glassCity = screenings.Single(x => x.Id == 1003);
                // Wrapped in Row because CouldOverlap takes a schedule item, not a Screening.
                var northernRivers = new Row(screenings.Single(x => x.Id == 1004));

                // Casting null picks the BackgroundViewModel overload. With nothing stored, 20:30
                // overlaps nothing; once Glass City (20:00 to 21:45) is saved, 20:30 falls inside
                // it; after removal the result is false again.
                Assert.False(await MyProgramExtensions.CouldOverlap(northernRivers, (BackgroundViewModel)null));
                Assert.True(await new ScreeningManager().SaveMyProgramScreening(glassCity));
                Assert.True(await MyProgramExtensions.CouldOverlap(northernRivers, (BackgroundViewModel)null));
                Assert.True(await new ScreeningManager().RemoveMyProgramScreening(glassCity));
                Assert.False(await MyProgramExtensions.CouldOverlap(northernRivers, (BackgroundViewModel)null));
            });
        }

        [Fact]
        public Task ReminderTakesTheLeadTimeFromSettingsAndGoesWithTheItem()
        {
            return OnUi(async screenings =>
            {
                Screening lighthouse = screenings.Single(x => x.Id == 1002);
                var row = new Row(lighthouse);
                // The expected text is the start minus the 30-minute lead time saved below; for
                // example, a 20:00 start gives 19:30.
                string reminder = $"at {lighthouse.Start.AddMinutes(-30):yyyy-MM-dd HH:mm}: The Lighthouse Keeper";

                // The lead time must be saved before AddToMyProgram, which schedules the reminder.
                SettingsManager.Instance.SaveNotificationTimeId(30);
                Assert.True(await row.AddToMyProgram(lighthouse, null, false));
                Assert.Contains(reminder, Notifications.List());
                Assert.Contains("(--notification EventReminder 1002 1)", Notifications.List());

                await row.RemoveFromMyProgram(lighthouse, null);
                Assert.False(lighthouse.IsInMyProgram);
                // The trailing space makes the match exact on id 1002, so a longer id that begins
                // with those digits would not match.
                Assert.DoesNotContain("EventReminder 1002 ", Notifications.List());

                // "No reminder" (-1) keeps the item without one.
                SettingsManager.Instance.SaveNotificationTimeId(-1);
                Assert.True(await row.AddToMyProgram(lighthouse, null, false));
                Assert.DoesNotContain("EventReminder 1002 ", Notifications.List());
                // Removed again so the item does not stay in the stored schedule.
                await row.RemoveFromMyProgram(lighthouse, null);
            });
        }

        [Fact]
        public Task NoteBelongsToItsItemAndTypeAndNoneEqualsEmpty()
        {
            return OnUi(async _ =>
            {
                var stay = new HotelStayDetailViewModel(new HotelStay { Id = 9101 });
                var meeting = new MeetingDetailViewModel(new Meeting { Id = 9101 });

                // Loading a note that was never stored leaves nothing to save, both before and
                // after the load.
                Assert.False(stay.IsNoteUnsaved);
                await stay.LoadNote();
                Assert.False(stay.IsNoteUnsaved);
                stay.Note = "Ask for a quiet room";
                // Setting Note to a value different from the loaded one marks it unsaved until
                // SaveNote stores it.
                Assert.True(stay.IsNoteUnsaved);
                await stay.SaveNote();
                Assert.False(stay.IsNoteUnsaved);

                // The same id under another note type has a note of its own.
                await meeting.LoadNote();
                // A note that was never stored loads as an empty string, not as null.
                Assert.Equal(string.Empty, meeting.Note);
                // A fresh view model shows that the note was stored, not just held in the first
                // object.
                var again = new HotelStayDetailViewModel(new HotelStay { Id = 9101 });
                await again.LoadNote();
                Assert.Equal("Ask for a quiet room", again.Note);
            });
        }

        /// <summary>
        /// A programme row of one screening, as the lists hand it to the schedule code.
        /// </summary>
        private class Row : IScheduleItemViewModel
        {
            private readonly Screening screening;

            public Row(Screening screening)
            {
                this.screening = screening;
            }

            public int Id => screening.Id;
            public ScheduleItemType Type => ScheduleItemType.Screening;
            /// <summary>
            /// The title and message feed the reminder text, which the reminder test matches by the
            /// film's main title.
            /// </summary>
            public string NotificationTitle => screening.Event.MainTitle;
            public string NotificationMessage => screening.Start.ToString();
            /// <summary>
            /// Fixed values: the row always counts as upcoming and never as part of the mixed
            /// schedule, whatever the screening's time.
            /// </summary>
            public bool IsUpcoming => true;
            public DateTime OrderDate => screening.Start;
            public int? DurationMinutes => screening.DurationMinutes;
            public bool IsInMixedSchedule => false;
            /// <summary>
            /// Reads the screening's flag each time, so the row reflects saves and removals made on
            /// that Screening.
            /// </summary>
            public bool IsInMySchedule => screening.IsInMyProgram;
            public bool CouldOverlap { get; set; }
            /// <summary>
            /// Overlap is reported only for an item that is itself in the schedule.
            /// </summary>
            public bool IsOverlapping => IsInMySchedule && CouldOverlap;
            public void OpenDetail() { }
        }
    }
}
