/*
 * Describes an item by a nullable id and nullable start and end times.
 */
using System;

namespace Skeleton.Mobile.Fenrilor.Controls.ScheduleTable
{
    public interface IAxisItem
    {
        int? Id { get; }
        DateTime? Start { get; }
        DateTime? End { get; }
    }
}
