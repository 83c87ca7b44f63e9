namespace Skeleton.Mobile.Fenrilor.Controls.ScheduleTable
{
	/// <summary>
	/// Viditelné buňky v harmonogramu
	/// </summary>
    public class CellModel
    {
        /// <summary>
        /// start and end are hour indexes into the X axis, and startMinute and endMinute are
        /// absolute minutes counted from the first column, such as 2 * 60 + 15 = 135 for 15 past in
        /// the third column.
        /// </summary>
        public CellModel(AbsScheduleItem item, int start, int end, int startMinute, int endMinute)
        {
            Model = item;
            StartIndex = start;
            EndIndex = end;
            StartMinuteIndex = startMinute;
            EndMinuteIndex = endMinute;
            // One slot per minute of an hour, filled later by RowModel with the busiest hour the
            // cell spans.
            Owerlaping = new int[60];
        }

        /// <summary>
        /// The schedule item this cell draws; it is set only in the constructor.
        /// </summary>
        public AbsScheduleItem Model { get; private set; }
        /// <summary>
        /// Začátek z hlediska hod
        /// </summary>
        public int StartIndex { get; private set; }

        /// <summary>
        /// Konec z hlediska hod
        /// </summary>
        public int EndIndex { get; private set; }

        /// <summary>
        /// Začátek z hlediska minuty
        /// </summary>
        public int StartMinuteIndex { get; private set; }

        /// <summary>
        /// Konec z hlediska minuty
        /// </summary>
        public int EndMinuteIndex { get; private set; }

        /// <summary>
        /// Levý margin záznamu
        /// </summary>
        public double LeftMargin { get; internal set; }

        /// <summary>
        /// Pravý margin záznamu
        /// </summary>
        public double RightMargin { get; internal set; }

        /// <summary>
        /// Koly bunky se překrývají v horizontu minuty
        /// </summary>
        public int[] Owerlaping { get; internal set; }

        /// <summary>
        /// Pořadí nastavení. Nutné při překrývání bunek
        /// </summary>
        public int GridOrder { get; internal set; }

        /// <summary>
        /// Délka v hodinách
        /// </summary>
        public int Length => EndIndex - StartIndex + 1;

        /// <summary>
        /// Délka v minutách
        /// </summary>
        public int LengthMinutes => EndMinuteIndex - StartMinuteIndex + 1;
    }
}
