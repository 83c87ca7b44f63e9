using System;

namespace Skeleton.Mobile.Framework.Tools.DateAndTime
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Formats only the time when the date is today, otherwise date and time.
        /// </summary>
        public static string ToTodayString(this DateTime dateTime, string timeFormat, string dateTimeFormat)
        {
            return dateTime.ToString(dateTime.Date == DateTime.Today ? timeFormat : dateTimeFormat);
        }
    }
}
