using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Skeleton.Mobile.Fenrilor.Controls.ScheduleTable;
using Skeleton.Mobile.Fenrilor.Models.ScheduleTable;
using Skeleton.Mobile.Fenrilor.Tools;
using Skeleton.Mobile.Fenrilor.ViewModels.Interfaces;
using Skeleton.Mobile.Framework.Controls.Forms.ViewModels;
using Xamarin.Forms;

namespace Skeleton.Mobile.Fenrilor.ViewModels
{
    /// <summary>
    /// The personal schedule as a table: a row per day, a column per hour. As in the programme
    /// table a day starts at AbsScheduleItem.HourMidnightShift, and an item running over that
    /// hour gets a cell in each day it touches.
    /// </summary>
    internal class MyScheduleTableViewModel : CancellationViewModel
    {
        private IAxisItem selectedDate;

        public MyScheduleTableViewModel()
        {
            EventDetailCommand = new Command<ScheduleEventCellItem>(EventDetailCommand_Execute);
        }

        protected override async Task<bool> LoadDataInternal()
        {
            if (await base.LoadDataInternal())
            {
                await ReloadData();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the schedule and rebuilds rows, columns and cells, then raises NeedRefresh.
        /// </summary>
        public async Task ReloadData()
        {
            SetBackgroundWorking(true);

            var items = await FenrilorItemsTools.GetMyScheduleItemsList(this);
            ProcessItems(items);

            SetBackgroundWorking(false);
        }

        private void ProcessItems(List<IScheduleItemViewModel> items)
        {
            var cells = new List<ScheduleEventCellItem>();
            // Items with no time (MinValue) have no place in the table.
            foreach (var item in items.Where(x => x.OrderDate != DateTime.MinValue))
            {
                cells.AddRange(CreateCells(item));
            }

            Items = cells;
            YAxisItems = CreateDays(cells);
            XAxisItems = CreateHours(cells);
            SelectedDate = YAxisItems.FirstOrDefault(x => !x.IsEmptyLine && x.Start == GetDay(DateTime.Now));

            OnNeedRefresh();
        }

        /// <summary>
        /// Cuts the item into one cell per day it touches; a cut side is marked on the cell. For
        /// example, 23:00-07:00 with the day starting at 5:00 gives 23:00-4:59 and 5:00-7:00.
        /// </summary>
        private List<ScheduleEventCellItem> CreateCells(IScheduleItemViewModel item)
        {
            var cells = new List<ScheduleEventCellItem>();
            DateTime start = item.OrderDate;
            DateTime end = start.AddMinutes(Math.Max(0, item.DurationMinutes ?? 0));

            for (DateTime day = GetDay(start); day <= GetDay(end); day = day.AddDays(1))
            {
                DateTime dayStart = day.AddHours(AbsScheduleItem.HourMidnightShift);
                DateTime dayEnd = dayStart.AddDays(1).AddMilliseconds(-1);

                bool isYesterdayStart = start < dayStart;
                bool isTomorrowEnd = end > dayEnd;

                cells.Add(new ScheduleEventCellItem(item,
                    isYesterdayStart ? dayStart : (DateTime?)null,
                    isTomorrowEnd ? dayEnd : (DateTime?)null,
                    isYesterdayStart,
                    isTomorrowEnd));
            }

            return cells;
        }

        /// <summary>
        /// A row for each day with cells; a run of days without any becomes one empty row.
        /// </summary>
        private List<DateAxisItem> CreateDays(List<ScheduleEventCellItem> cells)
        {
            var result = new List<DateAxisItem>();
            var days = cells.Select(x => GetDay(x.StartTime)).Distinct().OrderBy(x => x).ToList();

            for (int i = 0; i < days.Count; i++)
            {
                if (i > 0 && days[i] > days[i - 1].AddDays(1))
                    result.Add(new DateAxisItem(days[i - 1].AddDays(1), true));

                result.Add(new DateAxisItem(days[i], false));
            }

            return result;
        }

        /// <summary>
        /// One column per hour from the earliest cell start to the latest cell end, counted from
        /// the start of their days; the columns carry hours only, as in the programme table.
        /// </summary>
        private List<TimeAxisItem> CreateHours(List<ScheduleEventCellItem> cells)
        {
            var result = new List<TimeAxisItem>();
            if (cells.Count == 0)
                return result;

            int firstHour = cells.Min(x => (int)(x.StartTime - GetDay(x.StartTime).AddHours(AbsScheduleItem.HourMidnightShift)).TotalHours);
            int lastHour = cells.Max(x => (int)(x.EndTime - GetDay(x.StartTime).AddHours(AbsScheduleItem.HourMidnightShift)).TotalHours);

            for (int hour = firstHour; hour <= Math.Min(lastHour, 23); hour++)
            {
                DateTime start = DateTime.Today.AddHours((AbsScheduleItem.HourMidnightShift + hour) % 24);
                result.Add(new TimeAxisItem(start, start.AddHours(1).AddMilliseconds(-1)));
            }

            return result;
        }

        /// <summary>
        /// The day a time belongs to: before HourMidnightShift it is still the previous day.
        /// </summary>
        private static DateTime GetDay(DateTime time)
        {
            return time.AddHours(-AbsScheduleItem.HourMidnightShift).Date;
        }

        private void EventDetailCommand_Execute(ScheduleEventCellItem cellItem)
        {
            cellItem?.Model?.OpenDetail();
        }

        #region Events

        public event EventHandler NeedRefresh;

        private void OnNeedRefresh()
        {
            NeedRefresh?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Properties

        public List<ScheduleEventCellItem> Items { get; private set; } = new List<ScheduleEventCellItem>();

        public List<DateAxisItem> YAxisItems { get; private set; } = new List<DateAxisItem>();

        public List<TimeAxisItem> XAxisItems { get; private set; } = new List<TimeAxisItem>();

        /// <summary>
        /// The row of today, when the schedule has something today.
        /// </summary>
        public IAxisItem SelectedDate
        {
            get { return selectedDate; }
            set
            {
                selectedDate = value;
                OnPropertyChanged(nameof(SelectedDate));
            }
        }

        public Command EventDetailCommand { get; private set; }

        #endregion
    }
}
