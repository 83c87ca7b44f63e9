/*
 * Lays out one schedule row by turning the items that belong to its Y axis item into cells with
 * column and minute indexes and fractional edge margins, while counting how many cells cover each
 * minute. When cells overlap, they are sorted and each is greedily given a lane (GridOrder) so
 * they can be drawn side by side.
 */
using System;
using System.Linq;
using Skeleton.Mobile.Framework.Tools.LINQ;

namespace Skeleton.Mobile.Fenrilor.Controls.ScheduleTable
{
	/// <summary>
	/// Model řádku v harmonogramu
	/// </summary>
    public class RowModel
    {
        private readonly IAxisItem[] axisXItems;

        public RowModel(IAxisItem[] axisXItems, IAxisItem axisYItem, AbsScheduleItem[] allItems)
        {
            this.axisXItems = axisXItems;

            MinXIndex = axisXItems.Length - 1;
            MaxXIndex = 0;
            {
                var items = allItems.Where(x => x.BelongsToY(axisYItem)).ToArray();
                Cells = new CellModel[items.Length];

                AxisYItem = axisYItem;
                // One counter per minute of every column, indexed as column * 60 + minute.
                Owerlapings = new int[(axisXItems.Length) * 60];

                for (var i = 0; i < items.Length; i++)
                {
                    // A missing start column falls back to the first column and a missing end
                    // column to the last, stretching the cell to the row edge.
                    var start = items[i].StartXItem != null ? axisXItems.IndexOf(x => x.Start == items[i].StartXItem.Start) : 0;
                    var end = items[i].EndXItem != null ? axisXItems.IndexOf(y => y.End == items[i].EndXItem.End) : axisXItems.Length - 1;

                    // Example: start column 2 at 14:35 gives 155 and end column 3 at 15:10 gives
                    // 190, so minutes 155 to 190 are counted; every column is treated as 60
                    // minutes, whatever its real span.
                    var minuteStart = start * 60 + items[i].StartTime.Minute;
                    var minuteEnd = end * 60 + items[i].EndTime.Minute;

                    Cells[i] = new CellModel(items[i], start, end, minuteStart, minuteEnd);

                    for (var j = minuteStart; j <= minuteEnd; j++)
                    {
                        Owerlapings[j]++;
                    }
                    if (start < MinXIndex)
                        MinXIndex = start;
                    if (end > MaxXIndex)
                        MaxXIndex = end;

                    SetMargins(Cells[i]);
                }
            }

            // The maximum is 1 without overlap, so lanes are assigned only when two cells share a
            // minute.
            if (MaxOwerlaping > 1)
            {
                // Last minute index used in each lane; -1 means the lane is free.
                var slotEnds = Enumerable.Repeat(-1, MaxOwerlaping).ToArray();

                // OrderBy is stable, so cells end up sorted by start column, with longer cells
                // first when they start together.
                Cells = Cells.OrderByDescending(x => x.Length).OrderBy(y => y.StartIndex).ToArray();

                for (var i = 0; i < Cells.Length; i++)
                {

                    // Keeps the 60-minute slice with the highest peak among the columns this cell
                    // spans.
                    for (var j = Cells[i].StartIndex * 60; j <= Cells[i].EndIndex * 60; j += 60)
                    {
                        var hourCounts = new int[60];
                        Array.Copy(Owerlapings, j, hourCounts, 0, 60);

                        if (Cells[i].Owerlaping.Max() < hourCounts.Max())
                            Cells[i].Owerlaping = hourCounts;
                    }

                    // First fit: the first lane whose last cell ended before this start; if none
                    // is free, GridOrder stays 0.
                    for (var j = 0; j < slotEnds.Length; j++)
                    {
                        if (slotEnds[j] < Cells[i].StartMinuteIndex)
                        {
                            Cells[i].GridOrder = j;
                            slotEnds[j] = Cells[i].EndMinuteIndex;
                            break;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Nastavit okraje buňky danému záznamu
        /// </summary>
        /// <param name="item">Záznam pro který se mají okraje nastavit</param>
        private void SetMargins(CellModel item)
        {
            // Začátek z hlediska hod okraje
            var left = axisXItems[item.StartIndex];
            // Konec z hlediska hod okraje
            var right = axisXItems[item.EndIndex];

            // Start offset as a fraction of the column's span, e.g. 14:15 in 14:00 to 15:00 gives
            // 15/60 = 0.25; only values above 1 are capped.
            var start = (item.Model.StartTime.TimeOfDay - left.Start.Value.TimeOfDay).TotalMinutes;
            if (Math.Abs(start) > 0.0001)
            {
                var leftHourMinutesDiff = (left.End.Value.TimeOfDay - left.Start.Value.TimeOfDay).TotalMinutes;

                item.LeftMargin = start / leftHourMinutesDiff;

                if (item.LeftMargin > 1)
                    item.LeftMargin = 1;
            }

            // Measured back from the column end: ending at 15:45 in 15:00 to 16:00 gives 0.25.
            var end = (right.End.Value.TimeOfDay - item.Model.EndTime.TimeOfDay).TotalMinutes;
            if (Math.Abs(end) > 0.0001)
            {
                var rightHourMinutesDiff = (right.End.Value.TimeOfDay - right.Start.Value.TimeOfDay).TotalMinutes;

                item.RightMargin = end / rightHourMinutesDiff;

                if (item.RightMargin > 1)
                    item.RightMargin = 1;
            }

            // Items that cross midnight override the computed margin with -0.5 on that side.
            if (item.Model.IsYesterdayStart)
                item.LeftMargin = -0.5;
            if (item.Model.IsTomorrowEnd)
                item.RightMargin = -0.5;
        }

        /// <summary>
        /// Názeb sloupce
        /// </summary>
        public IAxisItem AxisYItem { get; private set; }

        /// <summary>
        /// Viditelné buňky
        /// </summary>
        public CellModel[] Cells { get; private set; }

        public int[] Owerlapings { get; set; }

        public int MaxOwerlaping
        {
            get
            {
                if (Owerlapings == null)
                    return 0;
                var max = Owerlapings.Max();
                return (max == 0) ? 1 : max;
            }
        }

        /// <summary>
        /// Stays inverted (last column, 0) when the row has no cells.
        /// </summary>
        public int MaxXIndex { get; private set; }
        public int MinXIndex { get; private set; }

        /// <summary>
        /// Zda se jedná o prázdný řádek
        /// </summary>
        public bool IsEmptyRow { get; private set; }
    }
}
