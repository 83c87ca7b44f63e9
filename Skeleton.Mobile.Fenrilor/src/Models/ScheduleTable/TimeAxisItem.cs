/*
 * Column header for one time slot of the schedule table, holding a start and an end but no Id.
 */
using System;
using Skeleton.Mobile.Fenrilor.Controls.ScheduleTable;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Device;

namespace Skeleton.Mobile.Fenrilor.Models.ScheduleTable
{
    class TimeAxisItem : IAxisItem
    {
        private DateTime start;
        private DateTime end;
        public TimeAxisItem(DateTime start, DateTime end)
        {
            this.start = start;
            this.end = end;
        }
        #region Implementation of IAxisItem
        public int? Id => null;

        public DateTime? Start => start;
        public DateTime? End => end;

        #endregion

        public override string ToString()
        {
            // The label shows only the slot's start, in the localized time format. The end is
            // exposed through End alone.
            return start.ToString(StringExtensions.LocalizeResx("Common_TimeFormat")) ?? "";
        }
    }
}
