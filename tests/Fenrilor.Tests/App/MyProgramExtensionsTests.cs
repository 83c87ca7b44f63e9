/*
 * Each test builds a schedule from the private Item class and asks
 * MyProgramExtensions.CouldOverlap whether one item clashes with another in it. The cases are a
 * partial overlap, an item meeting its own copy and an item that starts just as another ends, and
 * a three-day hotel stay, which counts as a clash in neither direction.
 */
using System;
using System.Collections.Generic;
using Skeleton.Mobile.Fenrilor.Backend.Models;
using Skeleton.Mobile.Fenrilor.Extensions;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Xunit;

namespace Fenrilor.Tests.App
{
    /// <summary>
    /// The overlap mark of programme and schedule items: MyProgramExtensions.CouldOverlap against
    /// the personal schedule.
    /// </summary>
    public class MyProgramExtensionsTests
    {
        private static readonly DateTime Day = new DateTime(2030, 5, 10);

        [Fact]
        public void ScreeningRunningIntoAnotherOverlaps()
        {
            // A screening from 10:00 to 11:30 and an event from 11:00 to 12:00 share half an hour,
            // so they clash.
            var screening = new Item(ScheduleItemType.Screening, 1, Day.AddHours(10), 90);
            var schedule = new List<IScheduleItemViewModel> { screening, new Item(ScheduleItemType.PublicEvent, 2, Day.AddHours(11), 60) };

            Assert.True(MyProgramExtensions.CouldOverlap(screening, schedule));
        }

        [Fact]
        public void BackToBackItemsAndTheItemItselfDoNotOverlap()
        {
            var screening = new Item(ScheduleItemType.Screening, 1, Day.AddHours(10), 60);
            var schedule = new List<IScheduleItemViewModel>
            {
                new Item(ScheduleItemType.Screening, 1, Day.AddHours(10), 60),
                new Item(ScheduleItemType.Meeting, 3, Day.AddHours(11), 30)
            };

            Assert.False(MyProgramExtensions.CouldOverlap(screening, schedule));
        }

        [Fact]
        public void HotelStayNeverCountsAsAClash()
        {
            var meeting = new Item(ScheduleItemType.Meeting, 3, Day.AddHours(12), 30);
            // Starting the day before and lasting 3 × 24 × 60 = 4320 minutes, the stay covers all
            // of Day, including the 12:00 meeting.
            var stay = new Item(ScheduleItemType.HotelStay, 4, Day.AddDays(-1), 3 * 24 * 60);

            Assert.False(MyProgramExtensions.CouldOverlap(meeting, new List<IScheduleItemViewModel> { meeting, stay }));
            Assert.False(MyProgramExtensions.CouldOverlap(stay, new List<IScheduleItemViewModel> { meeting, stay }));
        }

        /// <summary>
        /// Only Type, Id, OrderDate (the start) and DurationMinutes vary between instances. The
        /// other members return fixed values, and OpenDetail does nothing.
        /// </summary>
        private class Item : IScheduleItemViewModel
        {
            public Item(ScheduleItemType type, int id, DateTime start, int? minutes)
            {
                Type = type;
                Id = id;
                OrderDate = start;
                DurationMinutes = minutes;
            }

            public int Id { get; }
            public ScheduleItemType Type { get; }
            public string NotificationTitle => null;
            public string NotificationMessage => null;
            public bool IsUpcoming => true;
            public DateTime OrderDate { get; }
            public int? DurationMinutes { get; }
            public bool IsInMixedSchedule => true;
            public bool IsInMySchedule => true;
            public bool CouldOverlap { get; set; }
            /// <summary>
            /// IsOverlapping reads the settable CouldOverlap flag.
            /// </summary>
            public bool IsOverlapping => CouldOverlap;
            public void OpenDetail() { }
        }
    }
}
