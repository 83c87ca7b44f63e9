/*
 * Row header for one calendar day in the schedule table. It carries only a start date, leaves Id
 * and End null, and prints a two-line label of the date and a short day name.
 */
using System;
using Skeleton.Mobile.Fenrilor.Controls.ScheduleTable;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Framework.Device;

namespace Skeleton.Mobile.Fenrilor.Models.ScheduleTable
{
    class DateAxisItem : IAxisItem
    {
        private DateTime start;
        public DateAxisItem(DateTime start, bool isEmpty)
        {
            this.start = start;
            IsEmptyLine = isEmpty;
        }
        #region Implementation of IAxisItem
        public int? Id => null;

        public DateTime? Start => start;

        public DateTime? End => null;

        #endregion

        public bool IsEmptyLine { get; }

        public override string ToString()
        {
            System.Globalization.CultureInfo CurrentCulture = Device.Instance.LanguageManager.GetApplicationLanguage();
            // The first line uses the localized date format without a year. The second formats the
            // day shortcut with a culture built from the app language's two-letter code, so the
            // day name follows the app language.
            return $"{start.ToString(StringExtensions.LocalizeResx("Common_DateFormatNoYear"))}\r\n" 
                + $"{start.ToString(StringExtensions.LocalizeResx("Common_DayShortcut"), new System.Globalization.CultureInfo(CurrentCulture.TwoLetterISOLanguageName))}";
        }
    }
}
