/*
 * Assigns every schedule item a start and end column by comparing times of day against each X axis
 * column, then builds one RowModel per Y axis item from the same shared items, and finally takes
 * the widest used column range over all rows. The column assignment writes into the items
 * themselves, so it must run before the rows are created, because RowModel reads StartXItem and
 * EndXItem to place its cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Skeleton.Mobile.Fenrilor.Controls.ScheduleTable
{
	/// <summary>
	/// Model gridu harmonogramu
	/// </summary>
    internal class GridModel
    {
        /// <summary>
        /// A null list throws at ToArray here, before the null checks of the array constructor run.
        /// </summary>
        public GridModel(List<IAxisItem> axisYItems, List<IAxisItem> axisXItems, List<AbsScheduleItem> items) :
            this(axisYItems.ToArray(), axisXItems.ToArray(), items.ToArray())
        {
        }

        public GridModel(IAxisItem[] axisYItems, IAxisItem[] axisXItems, AbsScheduleItem[] items)
        {
            if (axisXItems == null) throw new ArgumentNullException("axisXItems");
            if (axisYItems == null) throw new ArgumentNullException("axisYItems");

            AxisXItems = axisXItems;

            Rows = new RowModel[axisYItems.Length];

            //ROZDĚLENÍ ITEMŮ DO JEDNOTLIVÝCH SLOUPCŮ
            foreach (var i in items)
            {
                foreach (var j in axisXItems)
                {
                    // Only the time of day is compared, and both bounds are inclusive, so a time
                    // on a boundary also matches the next column; later matches overwrite earlier
                    // ones until both ends are set.
                    if (i.StartTime.TimeOfDay >= j.Start.Value.TimeOfDay && i.StartTime.TimeOfDay <= j.End.Value.TimeOfDay)
                    {
                        i.StartXItem = j;
                        if (i.EndXItem != null)
                            break;
                    }

                    if (i.EndTime.TimeOfDay >= j.Start.Value.TimeOfDay && i.EndTime.TimeOfDay <= j.End.Value.TimeOfDay)
                    {
                        i.EndXItem = j;
                        if (i.StartXItem != null)
                            break;
                    }
                }
            }

            // Start inverted (Min at the last column, Max at 0) so any row with cells widens the
            // range; if no row has cells, the range stays inverted.
            MinXIndex = AxisXItems.Length - 1;
            MaxXIndex = 0;
            //VYTVOŘENÍ ROW MODELU PRO INICIALIZACI HARMONOGRAMU
            for (var i = 0; i < axisYItems.Length; i++)
            {
                Rows[i] = new RowModel(AxisXItems, axisYItems[i], items);
                if (Rows[i] != null)
                {
                    if (Rows[i].MinXIndex < MinXIndex)
                        MinXIndex = Rows[i].MinXIndex;
                    if (Rows[i].MaxXIndex > MaxXIndex)
                        MaxXIndex = Rows[i].MaxXIndex;
                }
            }
        }

        /// <summary>
        /// Rows<IAxisX> x Column<IAxixY>
        /// </summary>
        public IAxisItem[] AxisXItems { get; private set; }

        /// <summary>
        /// Datový model řádku
        /// </summary>
        public RowModel[] Rows { get; private set; }
        public int MaxXIndex { get; private set; }
        public int MinXIndex { get; private set; }
    }
}
