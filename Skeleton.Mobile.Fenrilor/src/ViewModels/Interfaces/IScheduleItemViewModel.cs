using System;
using Skeleton.Mobile.Fenrilor.Backend.Models;

namespace Skeleton.Mobile.Fenrilor.ViewModels.Interfaces
{
    /// <summary>
    /// Describes a schedule entry: id, type, notification text, ordering date, optional duration,
    /// schedule membership, overlap flags and a way to open its detail.
    /// </summary>
    public interface IScheduleItemViewModel
    {
        int Id { get; }

        ScheduleItemType Type { get; }

        string NotificationTitle { get; }

        string NotificationMessage { get; }

        bool IsUpcoming { get; }

        DateTime OrderDate { get; }

        int? DurationMinutes { get; }

        bool IsInMixedSchedule { get; }

        bool IsInMySchedule { get; }

        /// <summary>
        /// The only writable member, so it can be set from outside, while IsOverlapping stays
        /// read-only.
        /// </summary>
        bool CouldOverlap { get; set; }

        bool IsOverlapping { get; }

        void OpenDetail();
    }
}
